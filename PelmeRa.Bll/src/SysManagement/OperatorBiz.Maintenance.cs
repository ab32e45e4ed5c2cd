/*
 * Maintains operator records and their permission tables: existence and login lookups, field
 * updates passed to OperatorDao, and grants saved before an operator is saved. It also handles
 * batch cashier-right updates and copies selected permission groups from one operator to new or
 * existing ones. Grant writes go through OperatorDao setters that take ';'-separated id strings,
 * which the private Ids helper builds from DAO readers. AddSaveEntity and UpdateSaveEntity both
 * call CopyPower. It first copies fields onto the target entity, then rewrites grant tables from
 * those fields, then inserts or updates the Operator row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using LanteTec.Bll;
using PelmeRa.Dal;
using PelmeRa.Model;
using PelmeRa.Model.SysManagement;
using ZalvoRa.Core;

namespace PelmeRa.Bll.SysManagement
{
    /// <summary>
    /// 操作员 业务逻辑: what the login, operator, role, password, batch-modify and power-copy pages call.
    /// </summary>
    public partial class OperatorBiz
    {
        public virtual bool IsExistId(string id)
        {
            // An id that is empty after VarToStr returns false without a lookup.
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(id)) && Session.Exists<Operator>(BaseUtil.VarToStr(id));
        }

        /// <summary>
        /// 按编码登录, 编码不存在时按手机号; 都无则为null
        /// </summary>
        public virtual Operator SearchByIdOrMobile(string idOrMobile)
        {
            // The input is tried as an operator code first, so a code that equals another
            // operator's mobile number is found as a code.
            Operator oper = Session.Find<Operator>(BaseUtil.VarToStr(idOrMobile));
            // The Mobile column is searched only when no code matched and the input is non-empty.
            if (oper == null && !string.IsNullOrEmpty(idOrMobile))
            {
                oper = Session.SearchBy<Operator>("Mobile", idOrMobile);
            }
            return oper;
        }

        public virtual Operator SearchByWeixinId(string weixinId)
        {
            return Session.SearchBy<Operator>("WeixinId", weixinId);
        }

        /// <summary>
        /// 其他操作员是否已用此手机号
        /// </summary>
        public virtual bool IsExistsMobile(string id, string mobile)
        {
            return Get<OperatorDao>().IsExistsMobile(id, mobile);
        }

        public virtual void UpdatePsw(string operId, string newPassword)
        {
            Get<OperatorDao>().UpdatePsw(operId, newPassword);
        }

        public virtual void UpdateIsFirstLoginFlag(string operId, string isFirstLoginFlag)
        {
            Get<OperatorDao>().UpdateIsFirstLoginFlag(operId, isFirstLoginFlag);
        }

        public virtual void UpdateInformation(string operId, string mobile, string tel, string addr, string name)
        {
            Get<OperatorDao>().UpdateInformation(operId, mobile, tel, addr, name);
        }

        public virtual void DeleteWeixinId(string operId)
        {
            Get<OperatorDao>().DeleteWeixinId(operId);
        }

        /// <summary>
        /// 老板通客户号(Boss_CustNo)
        /// </summary>
        public virtual string LoginGeneralReport()
        {
            return Get<OperatorDao>().LoginGeneralReport();
        }

        public virtual DataTable GetOperByRole(string roleId)
        {
            return DbUtil.ConvertTable(Get<OperatorDao>().GetOperByRole(roleId));
        }

        public virtual DataTable GetOperatorById(string id)
        {
            return DbUtil.ConvertTable(Get<OperatorDao>().GetOperatorById(id));
        }

        public virtual DataTable GetOperatorTable(string id)
        {
            return DbUtil.ConvertTable(Get<OperatorDao>().GetOperatorTable(id));
        }

        public virtual DataTable GetOperatorItemClsGrant(string operId)
        {
            return DbUtil.ConvertTable(Get<OperatorDao>().GetOperatorItemClsGrant(operId));
        }

        public virtual DataTable GetOperatorSupplierGrant(string operId)
        {
            return DbUtil.ConvertTable(Get<OperatorDao>().GetOperatorSupplierGrant(operId));
        }

        /// <summary>
        /// 限定商品类别(grantFlag false 时按itemClsIdStr限定, ';'包围)
        /// </summary>
        public virtual void SaveOperatorItemClsGrant(bool grantFlag, string operId, string itemClsIdStr)
        {
            Get<OperatorDao>().SaveOperatorItemClsGrant(grantFlag, operId, itemClsIdStr);
        }

        public virtual void SaveOperatorSupplierGrant(bool grantFlag, string operId, string supplierStr)
        {
            Get<OperatorDao>().SaveOperatorSupplierGrant(grantFlag, operId, supplierStr);
        }

        /// <summary>
        /// 送货仓库(';'结尾的机构编码串)
        /// </summary>
        public virtual void SaveDeliveryBanchGrant(string branchList, string operId)
        {
            Get<OperatorDao>().SaveDeliveryBanchGrant(branchList, operId);
        }

        /// <summary>
        /// 保存操作员前: 角色(';'包围的角色串)、门店数据权限(全部门店 / 指定门店 GrantBranch)与业务员权限
        /// </summary>
        [Transaction]
        public virtual void Save_Before(Operator oper, string roleIdStr)
        {
            OperatorDao dao = Get<OperatorDao>();
            // roleIdStr is stored as given; CopyPower builds the same shape, e.g. ";R01;R02;".
            dao.SetRoleOperRelation(oper.Id, roleIdStr);
            // SuperGrantFlag wins: true gives "1" whatever ParticularGrantFlag holds,
            // ParticularGrantFlag alone gives "2", and neither gives "0". CopyPower computes the
            // same code.
            string grantFlag = oper.SuperGrantFlag ? "1" : (oper.ParticularGrantFlag ? "2" : "0");
            // A leading ';' is prefixed, so a GrantBranch of "B01;B02;" is passed as ";B01;B02;",
            // and an empty one as ";".
            dao.SetOperatorBranchGrant(grantFlag, ";" + BaseUtil.VarToStr(oper.GrantBranch), oper.Id, oper.BranchId);
            // GrantSaleMans is passed unchanged; only the all-salesmen flag is turned into "1" or
            // "0".
            dao.SetSaleManGrant(oper.BrowserAllSaleMansFlag ? "1" : "0", oper.GrantSaleMans, oper.Id);
        }

        /// <summary>
        /// 操作员未在业务中使用时可删除
        /// </summary>
        public virtual bool CheckDelete(string key)
        {
            CheckDelete cd = new CheckDelete();
            cd.Type = "Operator";
            cd.KeyValue = key;
            Session.ExecProc(cd);
            // A RetParm of -1 from the CheckDelete procedure blocks deletion; any other value
            // allows it.
            return cd.RetParm != -1;
        }

        /// <summary>
        /// 批量修改收银权限(ids ';'分隔): 收银权限串、整单让价及其金额/比例上限
        /// </summary>
        [Transaction]
        public virtual bool BacthUpdateOperator(string ids, string rightCode, string discount, double maxDiscountMoney, double maxDiscountRate)
        {
            // Splitting "u1;;u2;" gives "u1", "", "u2", ""; blank pieces are skipped, and each id
            // is trimmed before matching.
            foreach (string id in BaseUtil.VarToStr(ids).Split(';'))
            {
                if (id.Trim() == "")
                {
                    continue;
                }
                // Every id gets the same values. A null rightCode is written as an empty string,
                // and any discount other than "1", null included, as "0". An id with no matching
                // row simply updates nothing.
                Session.Execute(@"update Operator set CashierGrant=@CashierGrant, DiscountAmtFlag=@DiscountAmtFlag,
                                  DiscountAmt=@DiscountAmt, SheetDiscountAmtRate=@SheetDiscountAmtRate where Id=@Id",
                    new SqlParameter("@CashierGrant", rightCode ?? ""), new SqlParameter("@DiscountAmtFlag", discount == "1" ? "1" : "0"),
                    new SqlParameter("@DiscountAmt", maxDiscountMoney), new SqlParameter("@SheetDiscountAmtRate", maxDiscountRate),
                    new SqlParameter("@Id", id.Trim()));
            }
            // The method has no false path; it returns true whenever it returns.
            return true;
        }

        /// <summary>
        /// 权限复制(新增用户): Details 各行的 Id、Name、BranchId 按用户页保存新用户的方式建成新用户,
        /// 再复制 operTager 的所选权限; 编码已存在时返回提示, 成功为null
        /// </summary>
        [Transaction]
        public virtual string AddSaveEntity(OperatorPowerCopy entity, Operator operTager)
        {
            // All codes are checked before any user is created, so one existing code returns the
            // message with nothing written for the batch.
            foreach (Operator d in entity.Details)
            {
                if (IsExistId(d.Id))
                {
                    return "用户编码[" + d.Id + "]已存在。";
                }
            }
            foreach (Operator d in entity.Details)
            {
                // New users start from the defaults below; CopyPower then overwrites the selected
                // groups with operTager's values.
                Operator oper = new Operator();
                // IsNewEntity makes CopyPower write every grant table and insert the row instead
                // of updating it.
                oper.IsNewEntity = true;
                oper.Id = d.Id;
                oper.Name = d.Name;
                oper.BranchId = d.BranchId;
                oper.CashierGrant = "1";
                oper.GrantItemClsFlag = true;
                oper.GrantSupplierFlag = true;
                oper.GrantBranch = "";
                // Going through ToShortDateString keeps only today's date and drops the time of
                // day.
                oper.LastModifyPwdDate = BaseUtil.VarToDate(DateTime.Now.ToShortDateString());
                oper.IsFirstLoginFlag = true;
                oper.RequireValidateMacAddr = "1";
                CopyPower(entity, operTager, oper);
            }
            return null;
        }

        /// <summary>
        /// 权限复制(已有用户): operTager 的所选权限复制到 Details 中的各用户, 成功为null
        /// </summary>
        [Transaction]
        public virtual string UpdateSaveEntity(OperatorPowerCopy entity, Operator operTager)
        {
            foreach (Operator d in entity.Details)
            {
                // Each user is loaded from the session by id; of the Details entry, only Id is
                // used here.
                CopyPower(entity, operTager, Session.Load<Operator>(d.Id));
            }
            return null;
        }

        /// <summary>
        /// 按用户页的保存语句写所选各组权限: 机构(门店数据权限)、角色、用户(业务员权限)、价格、
        /// 数据(供应商)、商品(类别)、收银、配送(送货仓库). 新用户各组都写一遍, 如用户页保存新用户
        /// </summary>
        private void CopyPower(OperatorPowerCopy copy, Operator from, Operator to)
        {
            OperatorDao dao = Get<OperatorDao>();
            // all is true for users built in AddSaveEntity. For them every grant table is written
            // once, even for groups not selected, as the user page does for a new user.
            bool all = to.IsNewEntity;
            // Field copies come first because the table writes below read the target's flags and
            // strings; reversing the order would write the target's old values.
            if (copy.BranchPower)
            {
                to.SuperGrantFlag = from.SuperGrantFlag;
                to.SubordinateGrantFlag = from.SubordinateGrantFlag;
                to.ParticularGrantFlag = from.ParticularGrantFlag;
                to.GrantBranch = from.GrantBranch;
            }
            if (copy.OperatorPower)
            {
                to.BrowserAllSaleMansFlag = from.BrowserAllSaleMansFlag;
                to.GrantSaleMans = from.GrantSaleMans;
            }
            if (copy.PricePower)
            {
                to.HideCostPriceFlag = from.HideCostPriceFlag;
                to.HideActualPriceFlag = from.HideActualPriceFlag;
                to.HideSalesPriceFlag = from.HideSalesPriceFlag;
                to.HideDeliveryPriceFlag = from.HideDeliveryPriceFlag;
                to.PurchasePriceFlag = from.PurchasePriceFlag;
                to.HbPurchasePriceFlag = from.HbPurchasePriceFlag;
                to.PurchasePriceRaiseRateFlag = from.PurchasePriceRaiseRateFlag;
                to.PurchasePriceRaiseRate = from.PurchasePriceRaiseRate;
                to.SalesPriceLowerRateFlag = from.SalesPriceLowerRateFlag;
                to.SalesPriceLowerRate = from.SalesPriceLowerRate;
            }
            if (copy.DataPower)
            {
                to.GrantSupplierFlag = from.GrantSupplierFlag;
            }
            if (copy.ItemPower)
            {
                to.GrantItemClsFlag = from.GrantItemClsFlag;
            }
            if (copy.CashierPower)
            {
                to.CashierFlag = from.CashierFlag;
                to.CashierGrant = from.CashierGrant;
                to.DiscountRate = from.DiscountRate;
                to.DiscountAmt = from.DiscountAmt;
                to.DiscountAmtFlag = from.DiscountAmtFlag;
                to.SheetDiscountAmtRate = from.SheetDiscountAmtRate;
            }
            // With only all set, roles become ";" (none). With RolePower the source's roles are
            // copied, e.g. ";R01;R02;".
            if (all || copy.RolePower)
            {
                dao.SetRoleOperRelation(to.Id, ";" + (copy.RolePower ? Ids(dao.GetRoleOperRelationByOper(from.Id), "RoleId") : ""));
            }
            if (all || copy.BranchPower)
            {
                // Same branch-grant code as Save_Before, taken from the target after any copy
                // above.
                dao.SetOperatorBranchGrant(to.SuperGrantFlag ? "1" : (to.ParticularGrantFlag ? "2" : "0"), ";" + BaseUtil.VarToStr(to.GrantBranch), to.Id, to.BranchId);
            }
            if (all || copy.OperatorPower)
            {
                dao.SetSaleManGrant(to.BrowserAllSaleMansFlag ? "1" : "0", to.GrantSaleMans, to.Id);
            }
            if (all || copy.ItemPower)
            {
                // A true flag (all classes) writes only ";". Otherwise the source's classes are
                // copied, e.g. ";C1;C2;". A new user without ItemPower keeps the default true, so
                // ";" is written.
                dao.SaveOperatorItemClsGrant(to.GrantItemClsFlag, to.Id, ";" + (to.GrantItemClsFlag ? "" : Ids(dao.GetOperatorItemClsGrant(from.Id), "ItemClsId")));
            }
            if (all || copy.DataPower)
            {
                // Same pattern as item classes, using the supplier flag and the source's
                // SupplierId list.
                dao.SaveOperatorSupplierGrant(to.GrantSupplierFlag, to.Id, ";" + (to.GrantSupplierFlag ? "" : Ids(dao.GetOperatorSupplierGrant(from.Id), "SupplierId")));
            }
            if (all || copy.DistributionPower)
            {
                // No leading ';' here, giving e.g. "B01;B02;"; a new user without
                // DistributionPower gets an empty string.
                dao.SaveDeliveryBanchGrant(copy.DistributionPower ? Ids(dao.GetDeliveryBranchGrant(from.Id), "BranchId") : "", to.Id);
            }
            if (all)
            {
                // A new user's row is inserted only after its grant rows are written.
                Session.Insert(to);
            }
            else if (copy.BranchPower || copy.OperatorPower || copy.PricePower || copy.DataPower || copy.ItemPower || copy.CashierPower)
            {
                // Only groups that change Operator fields lead to an update; RolePower or
                // DistributionPower alone change their grant tables and leave the row as it is.
                Session.Update(to);
            }
        }

        /// <summary>
        /// 一列的各值, 每个后接';'
        /// </summary>
        private static string Ids(IDataReader reader, string column)
        {
            // An empty reader gives an empty string; values are trimmed, so "R01 " becomes "R01;".
            StringBuilder ids = new StringBuilder();
            foreach (DataRow row in DbUtil.ConvertTable(reader).Rows)
            {
                ids.Append(BaseUtil.VarToStr(row[column]).Trim()).Append(';');
            }
            return ids.ToString();
        }
    }
}
