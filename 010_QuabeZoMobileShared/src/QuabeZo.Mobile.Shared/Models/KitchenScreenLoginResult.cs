/*
 * Carries the user PIN for a kitchen screen login.
 */
namespace QuabeZo.Shared.Models
{
    public class KitchenScreenLoginDto
    {
        public string UserPin { get; set; }
    }
}
