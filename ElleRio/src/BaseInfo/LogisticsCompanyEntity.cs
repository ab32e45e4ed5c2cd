/*
 * Data contract describing a logistics company by id, name, contact details and memo, plus a
 * CommType string; all members are plain auto-properties with no validation.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{    
    /// <summary>
    /// 物流公司
    /// </summary>
    [DataContract]
    public class LogisticsCompanyEntity
    {

        /// <summary>
        /// 物流公司ID
        /// </summary>
        [DataMember]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// 物流公司名称
        /// </summary>
        [DataMember]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 联系人
        /// </summary>
        [DataMember]
        public string Contact
        {
            get;
            set;
        }

        /// <summary>
        /// 电话
        /// </summary>
        [DataMember]
        public string Tel
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo
        {
            get;
            set;
        }

        /// <summary>
        /// CommType has no documentation and no codes are defined for it in this type; any string,
        /// including null, is accepted and serialized.
        /// </summary>
        [DataMember]
        public string CommType
        {
            get;
            set;
        }
    }
}
