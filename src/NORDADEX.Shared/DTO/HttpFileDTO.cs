/*
 * Returns a file's name and bytes with an HTTP status and a message. The status is OK unless it is
 * set.
 */
using System.Net;

namespace NORDADEX.Shared.DTO
{
    public class HttpFileDTO
    {
        public string FileName { get; set; }
        public byte[] FileData { get; set; }
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;
        public string Message { get; set; }
    }
}
