/*
 * Sends one email with a subject and body to a list of recipients.
 */
using System.Collections.Generic;

namespace Alvono.Forms.Interfaces
{
    public interface IEmailService
    {
        void SendEmail(IList<string> recipients, string subject, string body);     
    }
}
