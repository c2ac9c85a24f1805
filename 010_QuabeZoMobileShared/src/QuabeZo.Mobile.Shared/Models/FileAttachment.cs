namespace QuabeZo.Shared.Models
{
    /// <summary>
    /// A file stored in the back office (e.g. the logo of a receipt configuration).
    /// </summary>
    public class FileAttachment
    {
        public int Id { get; set; }
        public string FileName { get; set; }
        public byte[] FileContent { get; set; }
    }
}
