/*
 * Request carrying only a Sql string, the same shape as GetFirstTranToXmlRequest.
 */
using System.Xml.Serialization;

namespace ElleRio.Api
{
    public class GetVoucherCTTableRequest
    {
        public string Sql { get; set; }
    }
}
