/*
 * Outcome of an upload: a flag, the original and stored file names, and an int error code.
 */
namespace JalnoVo.Shared
{
    public class UploadResult
    {
        public bool Uploaded { get; set; }
        public string FileName { get; set; }
        public string StoredFileName { get; set; }
        public int ErrorCode { get; set; }
    }
}
