/*
 * Transfer branch pick holding the current branch id plus the selected branch's id and name.
 */
namespace ElleRio.Api
{
    public class GetTransferBranchResponse
    {
        public string BranchId { get; set; }
        public string SelectBranchId { get; set; }
        public string SelectBranchName { get; set; }
    }
}
