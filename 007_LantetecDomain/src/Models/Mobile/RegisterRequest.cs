/*
 * Request body that carries a single Code string.
 */
using System.ComponentModel.DataAnnotations;

namespace Lantetec.Domain.Mobile
{
    public class RegisterRequest
    {
        public string Code { get; set; }
    }
}
