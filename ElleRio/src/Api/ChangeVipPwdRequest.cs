/*
 * Request holding a card id and the new password, both as strings.
 */
using System.Xml.Serialization;

namespace ElleRio.Api
{
    public class ChangeVipPwdRequest
    {
        public string VipId { get; set; }

        public string NewPW { get; set; }
    }
}
