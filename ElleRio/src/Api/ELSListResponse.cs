using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElleRio.Api
{
    /// <summary>
    /// 电子排零返回结果实体类
    /// </summary>
    public class ELSListResponse
    {
        /// <summary>
        /// 售责排零实体列表
        /// </summary> 
        public List<GetELSEntity> List { get; set; }

        /// <summary>
        /// 门店编码列表
        /// </summary>
        public List<ELSBranch> BranchList { get; set; }

        /// <summary>
        /// 云端过账返回
        /// </summary>
        public String p_tsoutstr { get; set; }
    }

    /// <summary>
    /// 电子排零返回分店编码列表
    /// </summary>
    public class ELSBranch
    {
        /// <summary>
        /// 分店编码
        /// </summary>
        public String branch_no { get; set; }

        /// <summary>
        /// 分店名称
        /// </summary>
        public String branch_name { get; set; }
    }
}
