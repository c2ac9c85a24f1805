namespace QuabeZo.Shared.Models
{
    /// <summary>The back office's answer to an uploaded ticket (PosTicket/store2).</summary>
    public class StorePosTicketResponseDto
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
