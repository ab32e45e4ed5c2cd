/*
 * Response pairing a branch id with MaxDateTime and Trancing values, all kept as strings.
 */
using System.Xml.Serialization;

namespace ElleRio.Api
{
    public class GetAllPOSTrancingResponse
    {
        public string MaxDateTime { get; set; }
        public string BranchId { get; set; }
        public string Trancing { get; set; }
    }
}
