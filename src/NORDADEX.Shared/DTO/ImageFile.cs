/*
 * Holds one image as base64 text and as raw bytes, with its content type and file name.
 */
namespace NORDADEX.Shared.DTO
{
    public class ImageFile
    {
        public string base64data { get; set; }
        public string contentType { get; set; }
        public string fileName { get; set; }
        public byte[] bytes { get; set; }
    }
}
