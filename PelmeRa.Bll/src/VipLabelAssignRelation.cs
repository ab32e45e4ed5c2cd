/*
 * Holds a member group id and a string of label ids for Vip_Pr_VipLabelAssignRelation, and the
 * class has no logic.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Vip_Pr_VipLabelAssignRelation")]
    public class VipLabelAssignRelation : StoredProc
    {
        /// <summary>
        /// vip组编码
        /// </summary>
        public string VipGroupId;
        /// <summary>
        /// vip标签编码字符串
        /// </summary>
        public string VipLabelIdStr;
    }
}
