/*
 * Serializable pair of a store job's identifier and display name, with no behaviour; both are
 * unchecked strings sent under their property names.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{    
    /// <summary>
    /// 店铺岗位
    /// </summary>
    [DataContract]
    public class JobEntity
    {

        /// <summary>
        /// 岗位id
        /// </summary>
        [DataMember]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// 岗位名称
        /// </summary>
        [DataMember]
        public string Name
        {
            get;
            set;
        }
    }
}
