using LanteTec.Model;

namespace PelmeRa.Model.SMS
{
    /// <summary>
    /// 短信验证码Model
    /// </summary>
    public class MobileHelp : Entity
    {
        /// <summary>
        /// Has no table attribute, so the framework infers the mapping from the class.
        /// </summary>
        [PK]
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Given no description, unlike the other fields, so it has no display label.
        /// </summary>
        public string Mobile { get; set; }
    }

    /// <summary>
    /// 短信验证码Param
    /// </summary>
    public class MobileHelpPrarm
    {
        /// <summary>
        /// 接收人属性
        /// </summary>
        public string TypeId { get; set; }
        /// <summary>
        /// 接收人编码
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 接收人
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Carries the receiver and the operator's branch for one lookup; it is a plain class, not
        /// an entity, so it is never persisted.
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 机构
        /// </summary>
        public string OrganNo { get; set; }
        /// <summary>
        /// 操作人的分店编码
        /// </summary>
        public string OperBranchId { get; set; }
    }
}
