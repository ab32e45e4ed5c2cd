/*
 * Maps one line of the BranchComSettingEntry table, which belongs to a BranchComSetting header
 * through SheetId and names an item class with its task quantity. The join to ItemCls as alias d
 * supplies ItemClsName.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 机构抽点子表实体
    /// </summary>
    [Table("BranchComSettingEntry")]
    [JoinTables(" left join ItemCls d on d.Id = a.ItemClsId")]
    public class BranchdeductSettingEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId
        {
            get;
            set;
        }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId
        {
            // Its Derive reads a.SheetId directly; this is the column the parent's OneToMany
            // attribute links on.
            get;
            set;
        }

        /// <summary>
        /// 序号
        /// </summary>
        [Desc("序号")]
        public int Sequence
        {
            get;
            set;
        }

        /// <summary>
        /// 商品分类编码
        /// </summary>
        [Desc("类别编码")]
        public string ItemClsId
        {
            get;
            set;
        }

        /// <summary>
        /// 商品分类名称
        /// </summary>
        [Desc("类别名称")]
        [Derive("d.Name")]
        public string ItemClsName
        {
            // Read from alias d, the ItemCls row whose Id equals ItemClsId; null when none
            // matches.
            get;
            set;
        }

        /// <summary>
        /// 平均任务量
        /// </summary>
        [Desc("任务量")]
        public double PlanQty { get; set; }
    }
}
