/*
 * Processes pos tickets and reports on ones not yet uploaded, as a yes/no check, a count or per
 * ticket guid, with a separate backwards compatibility step.
 */
using System;
using System.Threading.Tasks;

namespace Alvono.Forms.Interfaces
{
    public interface IPosTicketProcessService
    {
        /// <summary>
        ///Uloží vytvořený účtenku na zařízení/cloud
        /// </summary>
        Task Process();

        bool AnyNotUploaded();
        int GetNotUploadedCount();
        bool IsPosTicketUploaded(Guid guid);
        void HandleBackwardsCompatibility();
    }
}
