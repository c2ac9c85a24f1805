/*
 * An image for a customer display: its id, file name and raw bytes.
 */
namespace QuabeZo.Shared.Models
{
    public class CustomerDisplayImage
    {
        public string Id { get; set; }
        public string FileName { get; set; }
        public byte[] Image { get; set; }
    }
}
