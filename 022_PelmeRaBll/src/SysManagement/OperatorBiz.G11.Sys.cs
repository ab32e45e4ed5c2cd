using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Bll;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll.SysManagement
{
    /// <summary>
    /// 操作员 业务逻辑: what the login, operator, role, password and batch-modify pages call.
    /// </summary>
    public partial class OperatorBiz
    {
        public virtual bool IsExistId(string id)
        {
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(id)) && Session.Exists<Operator>(BaseUtil.VarToStr(id));
        }

        /// <summary>
        /// 按编码登录, 编码不存在时按手机号; 都无则为null
        /// </summary>
        public virtual Operator SearchByIdOrMobile(string idOrMobile)
        {
            Operator oper = Session.Find<Operator>(BaseUtil.VarToStr(idOrMobile));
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
            dao.SetRoleOperRelation(oper.Id, roleIdStr);
            string grantFlag = oper.SuperGrantFlag ? "1" : (oper.ParticularGrantFlag ? "2" : "0");
            dao.SetOperatorBranchGrant(grantFlag, ";" + BaseUtil.VarToStr(oper.GrantBranch), oper.Id, oper.BranchId);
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
            return cd.RetParm != -1;
        }

        /// <summary>
        /// 批量修改收银权限(ids ';'分隔): 收银权限串、整单让价及其金额/比例上限
        /// </summary>
        [Transaction]
        public virtual bool BacthUpdateOperator(string ids, string rightCode, string discount, double maxDiscountMoney, double maxDiscountRate)
        {
            foreach (string id in BaseUtil.VarToStr(ids).Split(';'))
            {
                if (id.Trim() == "")
                {
                    continue;
                }
                Session.Execute(@"update Operator set CashierGrant=@CashierGrant, DiscountAmtFlag=@DiscountAmtFlag,
                                  DiscountAmt=@DiscountAmt, SheetDiscountAmtRate=@SheetDiscountAmtRate where Id=@Id",
                    new SqlParameter("@CashierGrant", rightCode ?? ""), new SqlParameter("@DiscountAmtFlag", discount == "1" ? "1" : "0"),
                    new SqlParameter("@DiscountAmt", maxDiscountMoney), new SqlParameter("@SheetDiscountAmtRate", maxDiscountRate),
                    new SqlParameter("@Id", id.Trim()));
            }
            return true;
        }
    }
}
