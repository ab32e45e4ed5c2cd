using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 客户反馈模型
    /// </summary>
    public class CustFeedBackS : EntityS
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 客户编码
        /// </summary>
        public string CustId;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustName;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title;
        /// <summary>
        /// 内容
        /// </summary>
        public string Content;
        /// <summary>
        /// 附件位置
        /// </summary>
        public string FileLocation;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
        /// <summary>
        /// 联系人
        /// </summary>
        public string Contacter;
        /// <summary>
        /// 联系人手机号
        /// </summary>
        public string ContacterMobileNum;
    }
}
