/*
 * Maps the GiftTicket table: one gift ticket with its validity dates, status, maker, making branch
 * and the class it belongs to. The maker, branch and status names come from joined Operator,
 * Branch and status-dictionary rows. The ticket type is not stored on the ticket but read through
 * the joined GiftTicketCls row. GiftCertificateTypeName then turns that type code into a label in
 * code, while GiftCertificateInfoName and ValidPeriodFlagName are plain properties with no logic
 * here.
 */
using System;
using LanteTec.Model;


namespace PelmeRa.Model.Promotion
{
    /// <summary>
    /// Rows are ordered newest first by OperDate, and a.OperBranchId is the column passed to
    /// UserFilter. Every join is a left join, so a ticket whose class row is missing still loads,
    /// with GiftCertificateType holding no value.
    /// </summary>
    [Table("GiftTicket"), JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Branch c on c.Id = a.OperBranchId 
                   left join GiftTicketCls d on d.Id = a.GiftTicketClsId
                   left join Dict:GiftCertificateStatus e on e.Id = a.Status "), OrderBy(" a.OperDate desc "), Desc("礼券信息")]
    [UserFilter("a.OperBranchId")]
    public class GiftTicketM : Entity
    {
        #region 基本属性
        /// <summary>
        /// 编码
        /// </summary>
        [Desc("编码"), PK]
        public string Id { get; set; }

        /// <summary>
        /// 开始有效日期
        /// </summary>
        [Desc("开始有效日期")]
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// 结束有效日期
        /// </summary>
        [Desc("结束有效日期")]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [Desc("状态")]
        public string Status { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [Desc("状态"), Derive("e.Name")]
        public string StatusName { get; set; }
        /// <summary>
        /// 制作人
        /// </summary>
        [Desc("制作人")]
        public string OperId { get; set; }
        /// <summary>
        /// 制作人
        /// </summary>
        [Desc("制作人"), Derive("b.Name")]
        public string OperName { get; set; }

        /// <summary>
        /// 制作日期
        /// </summary>
        [Desc("制作日期")]
        public DateTime OperDate { get; set; }

        /// <summary>
        /// 制作机构
        /// </summary>
        [Desc("制作机构")]
        public string OperBranchId { get; set; }


        /// <summary>
        /// 制作机构
        /// </summary>
        [Desc("制作机构"), Derive("c.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// 礼券编码
        /// </summary>
        [Desc("礼券编码")]
        public string GiftTicketClsId { get; set; }

        /// <summary>
        /// 有效期标识
        /// </summary>
        [Desc("有效期标识")]
        public string ValidPeriodFlag { get; set; }

        /// <summary>
        /// 有效期天数
        /// </summary>
        [Desc("有效期天数")]
        public int ValidDays { get; set; }

        /// <summary>
        /// 礼券类型
        /// </summary>
        [Desc("礼券类型"), Derive("d.GiftTicketType")]
        public string GiftCertificateType { get; set; }

        /// <summary>
        /// 礼券类型名称
        /// </summary>
        [Desc("礼券类型名称"), Calc]
        public string GiftCertificateTypeName
        {
            // Maps the code by exact string comparison. "0" gives 现金券 (cash voucher) and "1" gives
            // 商品券 (goods voucher). Every other value, including null, empty or a padded "0 ",
            // falls through to 折扣券 (discount voucher).
            get
            {
                string typeName = "";
                if (GiftCertificateType == "0")
                {
                    typeName = "现金券";
                }
                else if (GiftCertificateType == "1")
                {
                    typeName = "商品券";
                }
                else
                {
                    typeName = "折扣券";

                }
                return typeName;
            }
            // Assignments are discarded, so the label always follows GiftCertificateType.
            set { }
        }

        /// <summary>
        /// 券名称
        /// </summary>
        [Desc("券名称"), Calc]
        public string GiftCertificateInfoName { get; set; }

        /// <summary>
        /// 类型名称
        /// </summary>
        [Desc("类型名称"), Calc]
        public string ValidPeriodFlagName { get; set; }

        #endregion
    }
}
