/*
 * Forwards entity load, save, delete and query calls to one business object per entity type,
 * chosen by Init, which must run before any other member. Init stores whatever GetBizObject
 * returns; the base version returns null, so working use depends on an override. Calls are bound
 * dynamically at run time, and keys are converted to strings before being passed on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using ZalvoRa.Core;

namespace GalvaVio.Web
{
	/// <summary>　　
	/// 客户端通用服务
	/// </summary>　　	
	public class SvcClient
	{
		private dynamic _BizObject;

		private Type _EntityType;

		internal void Init(Type entityType)
		{
			this._EntityType = entityType;
			this._BizObject = GetBizObject(entityType);
		}
		
		public virtual object GetBizObject(Type entityType)
		{
			return null;
		}

		/// <summary>
		/// 根据Id获取一个实体对象
		/// </summary>
		public virtual object Load(object key)
		{
			return _BizObject.Load(BaseUtil.VarToStr(key));
		}

		/// <summary>
		/// 保存传入的实体对象
		/// </summary>
		public virtual void Insert(dynamic entity)
		{
			// Finds the public Insert method on the object's run-time type by reflection and calls
			// it with the entity as its only argument.
			MethodInfo m = _BizObject.GetType().GetMethod("Insert");
			m.Invoke(_BizObject, new object[] { entity });
		}

		/// <summary>
		/// 保存传入的实体对象
		/// </summary>
		public virtual void Update(dynamic entity)
		{
			MethodInfo m = _BizObject.GetType().GetMethod("Update");
			m.Invoke(_BizObject, new object[] { entity });
		}

		/// <summary>
		/// 根据传入的Id批量删除数据
		/// </summary>
		public virtual void Delete(object key)
		{
			_BizObject.Delete(BaseUtil.VarToStr(key));
		}

		/// <summary>
		/// 根据传入的Id批量删除数据
		/// </summary>
		public virtual void Destroy(object key)
		{
			_BizObject.Destroy(BaseUtil.VarToStr(key));
		}

		/// <summary>
		/// 根据动态参数EntityParams列出
		/// </summary>
		public virtual IList ListByParams(EntityParams dynParams)
		{
			// The cast uses as, so a result that is not an IList comes back null instead of
			// throwing.
			return _BizObject.ListByParams(dynParams) as IList;
		}

		public virtual DataTable GetStatisticsParams(EntityParams dynParams, List<StatisticsFieldModel> StatisticsField)
		{
			return _BizObject.GetStatisticsParams(dynParams, StatisticsField) as DataTable;
		}
		public virtual List<ReportCondiItem2> GetSqlColumnFilter(EntityParams dynParams, List<ReportCondiItem2> FilterParam)
		{
			return _BizObject.GetSqlColumnFilter(dynParams, FilterParam);
		}
	}
}
