/*
 * Drives the list page for POS machines under function id 0409, where the grid can be filtered by
 * branch, machine name and POS id, and no rows can be added. Saves are checked in order and stop
 * at the first failure: hardware id, branch, POS number, then an AI20 licence.
 */
using System;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Web.Script.Serialization;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using PelmeRa.Web.Auth;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Retail
{
  public class PosBranchController:ListPageController<Pos>
	{
		
		protected override string GetFuncId()
		{
        return "0409";
		}
		
		protected override PowerItem GetLoadPower()
		{
			
			PowerItem p = base.GetLoadPower();
			// Insert is switched off after the base permissions load, so existing POS rows can be
			// edited but none added.
			p.CanInsert = false;
			return p;
		}
		/// <summary>
		/// 绑定数据显示Grid前进行处理，可以在此函数对SQL语句条件进行修改
		/// <param name="obj">新实体的值和页面附带的其它参数等，用obj.PropertyName可直接调用属性</param>
		/// <returns>sql条件语句，AndQSame等方法可拼接SQL</returns>
		protected override string OnSqlFilter(dynamic obj)
		{
            string branchId = obj.BranchId;
            string machineName = obj.MachineName;
            string posId = obj.PosId;
            // The always-true seed lets each AndQ helper append its clause with AND.
            string strSql = "1 = 1";
            SqlUtil.AndQSame(ref strSql, "a.BranchId", BaseUtil.DecodeKeyAsStr(branchId));
            SqlUtil.AndQDoubleLike(ref strSql, "a.MachineName", BaseUtil.DecodeKeyAsStr(machineName));
            SqlUtil.AndQSame(ref strSql, "a.POSId", BaseUtil.VarToStr(posId));
            return strSql;
		}
		
		/// <summary>
		/// 保存DB之前对将要保存的数据进行业务验证，当返回值state=0将不保存，返回其他会保存
		/// <param name="entity">新实体的值</param>
		/// <returns>ObjResult，state大于0执行成功，返回其他为不成功</returns>
		/// <remarks>时间：2014-03-21</remarks>
		protected override ObjResult OnValidate(Pos entity)
        {
            var entStore = new ObjResult();
            // Status starts at 0 so every early return rejects the save.
            entStore.Status = 0;

            // POSId must not be null here, since it is trimmed before the duplicate lookup within
            // the branch; a null LoginIP is treated as empty.
            if (PosBiz.Proxy.IsExitsIp(BaseUtil.VarToStr(entity.FlowId), (entity.LoginIP ?? string.Empty).Trim(), entity.BranchId))
            {
                entStore.Msg = "硬件标识在此机构中已经存在！";
                return entStore;
            }
            if (entity.BranchId == null || string.IsNullOrEmpty(entity.BranchId))
            {
                entStore.Msg = "机构不能为空！";
                return entStore;
            }

            if (PosBiz.Proxy.IsExitsPosId(BaseUtil.VarToStr(entity.FlowId), entity.POSId.Trim(), entity.BranchId))
            {
                entStore.Msg = "Pos机号在此机构中已经存在！";
                return entStore;
            }
            //慧眼AI授权验证，授权点数必须一致或增加且有剩余授权，减少直接启用禁用
            if (PosBiz.Proxy.Load(BaseUtil.VarToStr(entity.FlowId)).AI20Flag != entity.AI20Flag && entity.AI20Flag == true)
            {
                var listAna = AuthUtil.GetAuthListAnalysis(null);
                string strCount = AuthUtil.GetDerivativeAuth(listAna.GetDerivativeAuth(), "AI20");
                if (string.IsNullOrEmpty(strCount))
                {
                    entStore.Msg = "没有授权慧眼AI，请联系星桥或软件服务商处理处理！";
                    return entStore;
                }
                int iCount = int.Parse(strCount);
                // With 5 licensed points, 5 rows already counted rejects the save, while 4 lets it
                // through.
                if (PosBiz.Proxy.AIAuthCount() >= iCount)
                {
                    entStore.Msg = "慧眼AI授权点数不足，请联系星桥或软件服务商处理处理！";
                    return entStore;
                }
            }
            entStore.Status = 1;
            return entStore;
        }
	}
}
