/*
 * Reports a branch id, a POS id and the current version string.
 */
namespace ElleRio.Api
{
    public class UploadPosVersionRequest
    {
        public string BranchId { get; set; }
        public string PosId { get; set; }
        public string CurrentVersion { get; set; }
    }
}
