namespace QuabeZo.Shared.Models
{
    /// <summary>
    /// Result of a kitchen screen login: the user's number and name.
    /// </summary>
    public class KitchenScreenLoginResult
    {
        public string UserNumber { get; set; }
        public string UserName { get; set; }
    }
}
