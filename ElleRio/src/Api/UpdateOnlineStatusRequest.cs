/*
 * Carries ids as a single string plus a flag, BranchMo, IsNew, a memo and a POS id.
 */
namespace ElleRio.Api
{
    public class UpdateOnlineStatusRequest
    {
        public string Ids { get; set; }
        public string Flag { get; set; }
        public string BranchMo { get; set; }
        public bool IsNew { get; set; }
        public string Memo { get; set; }
        public string PosId { get; set; }
    }
}
