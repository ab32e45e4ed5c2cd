/*
 * Identifies a point of sale by branch, POS id, machine name and login IP.
 */
namespace ElleRio.Api
{
    public class SavePosRequest
    {
        public string BranchId { get; set; }
        public string POSId { get; set; }
        public string MachineName { get; set; }
        public string LoginIp { get; set; }
    }
}
