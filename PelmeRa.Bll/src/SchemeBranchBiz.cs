/*
 * Data access wrappers for schemes, split into three classes for the branches, modules and roles
 * attached to a scheme. Each method passes its ids to the matching DAO. The result is either
 * returned as given, converted from a reader to a DataTable, or mapped to an entity list with
 * Session.ListFromFree. SchemeModelBiz also issues new sheet numbers through a stored procedure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PelmeRa.Dal;
using PelmeRa.Dal.Retail;
using PelmeRa.Model;
using ZalvoRa.Core;

using LanteTec.Bll;

namespace PelmeRa.Bll
{
	//方案同店铺业务处理
	public class SchemeBranchBiz : EntityBiz<SchemeBranchBiz, SchemeBranchM>{		
		
		public virtual DataTable BranchList(string SchemeId)
		{
			// The DAO result here is converted with ConvertTableFromReader rather than
			// ConvertTable.
			return DbUtil.ConvertTableFromReader(this.Get<SchemeBranchDao>().GetBranchList(SchemeId));
		}
		
		public virtual List<SchemeBranchM> GetBranchById(string SchemeId,string BranchId)
		{
			return Session.ListFromFree<SchemeBranchM>(this.Get<SchemeBranchDao>().GetBranchByIdDao(SchemeId,BranchId));
		}
		
		public virtual void DeleteBranchInfo(string SchemeId)
		{
			// Branch rows are removed by scheme id, not by branch.
			this.Get<SchemeBranchDao>().DeleteBranchBySchemeId(SchemeId);
		}
		
		public virtual List<SchemeBranchM> GetBranchInfoBySchemeIdBiz(string SchemeId)
		{
			return Session.ListFromFree<SchemeBranchM>(this.Get<SchemeBranchDao>().GetBranchInfoBySchemeIdDao(SchemeId));
		}
	}
	
	
	//方案模块定义业务处理
	public class SchemeModelBiz : EntityBiz<SchemeModelBiz, SchemeModelM>{		
	
		public virtual string GetSheetNo(string sheetType, string OperBranchId)
		{
			// The procedure receives the sheet type and the operating branch, and returns the new
			// number in its SheetNo output after ExecProc.
			PGetSheetNo proc = new PGetSheetNo();
			proc.SheetType = sheetType;
	        proc.OperBranchId = OperBranchId;
	        Session.ExecProc(proc);
			return proc.SheetNo;
		}
		
		//删除模块表中信息
		public virtual void DeleteModelInfo(string ModelId)
		{
			this.Get<SchemeModelDao>().DeleteModel(ModelId);
		}
		
		public virtual Object GetModelByWayBiz(string strWays,string RoleId,string ModelId,string BranchId)
		{
			// These lookups return the DAO's object unchanged, so callers must know its runtime
			// type.
			return this.Get<SchemeModelDao>().GetModelByWay(strWays,RoleId, ModelId, BranchId);
		}
		
		public virtual Object GetModelInfoById(string ModelId)
		{
			return this.Get<SchemeModelDao>().GetModelInfoByIdDao(ModelId);
		}
		
		public virtual Object GetModelByBranchAndRole(String SchemeModel,String BranchId,String RoleId)
		{
			return this.Get<SchemeModelDao>().GetModelByBranchAndRole(SchemeModel,BranchId, RoleId);
		}
		
		public virtual Object GetSchemeIdByBranchAndRole(String SchemeModel,String BranchId,String RoleId)
		{
			return this.Get<SchemeModelDao>().GetSchemeIdByBranchAndRole(SchemeModel,BranchId, RoleId);
		}
		
		public virtual Object GetModelBySchemeAndRole(String SchemeModel, String SchemeId, String RoleId)
		{
			return this.Get<SchemeModelDao>().GetModelBySchemeAndRole(SchemeModel,SchemeId, RoleId);
		}
		
		public virtual List<SchemeModelM> GetModelBiz()
		{
			try
			{
				// Maps the DAO's module rows to SchemeModelM; any exception propagates to the
				// caller.
				return Session.ListFromFree<SchemeModelM>(this.Get<SchemeModelDao>().GetModelDao());
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
		public virtual List<SchemeModelM> GetModelBySchemeIdBiz(string SchemeId)
		{
			try
			{
				return Session.ListFromFree<SchemeModelM>(this.Get<SchemeModelDao>().GetModelBySchemeIdDao(SchemeId));
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
	
	//方案角色定义业务处理
	public class SchemeRoleBiz : EntityBiz<SchemeRoleBiz, SchemeRoleM>{
		public virtual DataTable GetRoleInfoBiz(string SchemeId)
		{
			try
			{
				// Returns the DAO's DataTable directly, with no conversion.
				return this.Get<SchemeRoleDao>().GetRoleInfoDao(SchemeId);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
		public virtual List<Role> GetRoleBiz(string RoleId)
		{
			try
			{
				// Maps the role rows to the shared Role entity rather than to SchemeRoleM.
				return Session.ListFromFree<Role>(this.Get<SchemeRoleDao>().GetRoleDao(RoleId));
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
		public virtual List<SchemeRoleM> GetSchemeRoleMBiz(string ModelId, string RoleId)
		{
			try
			{
				// Filters by both the module id and the role id.
				return Session.ListFromFree<SchemeRoleM>(this.Get<SchemeRoleDao>().GetSchemeRoleDao(ModelId,RoleId));
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
		public virtual List<SchemeRoleM> GetSchemeRoleBySchemeId(string SchemeId)
		{
			try
			{
				return Session.ListFromFree<SchemeRoleM>(this.Get<SchemeRoleDao>().GetSchemeRoleBySchemeId(SchemeId));
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
		public virtual void DeleteRoleInfo(String ModelId)
		{
			// Role rows are deleted by module id, the same key GetRoleByModel reads by.
			this.Get<SchemeRoleDao>().DeleteRole(ModelId);
		}
		
		public virtual List<SchemeRoleM> GetRoleByModel(String ModelId)
		{
			try
			{
				return Session.ListFromFree<SchemeRoleM>(this.Get<SchemeRoleDao>().GetRoleByModelDao(ModelId));
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public virtual List<CommissionSchemeEntryM> GetCSEntryBiz(string SchemeId)
		{
			try
			{
				// Commission scheme entries are read by scheme id through SchemeRoleDao and mapped
				// to CommissionSchemeEntryM.
				return Session.ListFromFree<CommissionSchemeEntryM>(this.Get<SchemeRoleDao>().GetCSEntryDao(SchemeId));
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}
