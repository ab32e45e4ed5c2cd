/*
 * Branch selection result with POS storage id, branch id and branch name, all as strings.
 */
namespace ElleRio.Api
{
    public class GetBranchResponse
    {
        public string posStorageId { get; set; }
        public string BranchId { get; set; }
        public string BranchName { get; set; }
    }
}
