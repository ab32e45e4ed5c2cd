/*
 * Represents a finance subject with its level, parent, type, tax rate and flag fields. It exposes
 * six child lists that all join back on their SubjectId column: accounting projects, item classes,
 * bank accounts, deposit items, sell ways and pay ways. Unlike the joined names elsewhere, the
 * parent and type names are stored columns, not derived ones.
 */
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.Account
{
    [Desc("财务科目表")]
    [Table("SubjectFinance")]
    public class SubjectFinance:Entity
    {
         [Desc("科目编码")]
         [PK]
         public string Id { get; set; }

         [Desc("科目名称")]
         [Title]
         public string SubName { get; set; }
         
         [Desc("科目类型")]
         public string SubType { get; set; }

         [Desc("科目类型名称")]
         public string SubTypeName { get; set; }

         [Desc("科目级别")]
         public int SubLevel { get; set; }

         [Desc("上级科目编码")]
         public string SubParentID { get; set; }

         [Desc("上级科目名称")]
         public string SubParentName { get; set; }

         [Desc("相关类型")]
         public string SubAbout { get; set; }

         /// <summary>
         /// The Has flags and IsGroupByPro are plain strings rather than CharBool booleans, so
         /// callers compare their text themselves.
         /// </summary>
         [Desc("有关联银行账号")]
         public string HasBankAccount { get; set; }

         [Desc("有关联存款项目")]
         public string HasDepositItem { get; set; }

         [Desc("有结算项目")]
         public string HasAccountPro { get; set; }

         [Desc("税率")]
         public double TaxRate { get; set; }

         [Desc("合并时是否按结算项目分组")]
         public string IsGroupByPro { get; set; }

         /// <summary>
         /// Each child property passes its own name as the key to both GetChildren and SetChildren,
         /// so reading and assigning one list touch the same stored set. A renamed property needs
         /// its key string changed in both accessors.
         /// </summary>
         [OneToMany("SubjectId")]
         public List<SubjectAccountProject> Entries
         {
             get { return GetChildren<SubjectAccountProject>("Entries"); }
             set { SetChildren("Entries", value); }
         }

         [OneToMany("SubjectId")]
         public List<SubjectItemCls> SubItemCls
         {
             get { return GetChildren<SubjectItemCls>("SubItemCls"); }
             set { SetChildren("SubItemCls", value); }
         }

         [OneToMany("SubjectId")]
         public List<SubjectBankAccount> SubBankAccount
         {
             get { return GetChildren<SubjectBankAccount>("SubBankAccount"); }
             set { SetChildren("SubBankAccount", value); }
         }

         [OneToMany("SubjectId")]
         public List<SubjectDepositItem> SubDepositItem
         {
             get { return GetChildren<SubjectDepositItem>("SubDepositItem"); }
             set { SetChildren("SubDepositItem", value); }
         }

         [OneToMany("SubjectId")]
         public List<SubjectSellWay> SubSellWay
         {
             get { return GetChildren<SubjectSellWay>("SubSellWay"); }
             set { SetChildren("SubSellWay", value); }
         }

         [OneToMany("SubjectId")]
         public List<SubjectPayWay> SubPayWay
         {
             get { return GetChildren<SubjectPayWay>("SubPayWay"); }
             set { SetChildren("SubPayWay", value); }
         }
    }
}
