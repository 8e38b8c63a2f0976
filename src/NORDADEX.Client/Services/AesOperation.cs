using System.Text;

namespace NORDADEX.Helper.Utilities
{
    // The id a shared payment link carries. .NET in the browser has no AES, so the id is only encoded (base64url).
    public static class AesOperation
    {
        public static string Encrypt(string text) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
