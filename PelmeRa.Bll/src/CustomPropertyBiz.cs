/*
 * Manages custom property definitions and their per-record values for VIPs, items, purchase and
 * sales data, branches and customers. Reads turn DAO readers into DataTables. Each Insert*Info
 * call creates the value row for one record. Each Update*Info call writes a list or string of
 * changes and returns early when there is nothing to write. Definitions are listed by filter or by
 * table, changed with UpdateInfo, and given a physical column with AddColumn; GetMaxOrder gives
 * the highest order value for a table.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using ZalvoRa.Core;
using LanteTec.Dal;
using PelmeRa.Model;
using PelmeRa.Dal;
using System.Data;


using System.ComponentModel;
using LanteTec.Bll;

namespace PelmeRa.Bll
{
    public class CustomPropertyBiz : EntityBiz<CustomPropertyBiz, CustomProperty>
    {
        /// <summary>
        /// The filter starts as " 1=1 " and where is appended as is, so it must begin with a
        /// connector, e.g. " and TableName='Vip'" gives " 1=1  and TableName='Vip'". An empty where
        /// lists every property.
        /// </summary>
        public virtual List<CustomProperty> GetCustomProperty(string @where)
        {
            EntityParams eps = new EntityParams();
            eps.SqlFilter = " 1=1 ";
            eps.SqlFilter += where;
            return Session.ListByParams<CustomProperty>(eps);
        }

        public virtual DataTable GetAllInfo()
        {
            DataTable dt = null;
            try
            {
                dt = DbUtil.ConvertTableFromReader(Get<CustomPropertyDao>().GetAllInfo());
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }


        public virtual DataTable GetTableInfo(string TableName)
        {
            DataTable dt = null;
            try
            {
                dt = DbUtil.ConvertTableFromReader(Get<CustomPropertyDao>().GetTableInfo(TableName));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// Uses the same DAO query as GetTableInfo but maps the rows to CustomProperty objects.
        /// </summary>
        public virtual List<CustomProperty> GetTableInfo2(string TableName)
        {
            try
            {
                return Session.ListFromFree<CustomProperty>(Get<CustomPropertyDao>().GetTableInfo(TableName));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the table has no properties, so callers must check
        /// for null.
        /// </summary>
        public virtual List<CustomProperty> GetCustomPropertyByTableName(string TableName)
        {
            List<CustomProperty> list = new List<CustomProperty>();
            DataTable dt = DbUtil.ConvertTableFromReader(Get<CustomPropertyDao>().GetAllInfoByTable(TableName));
            if (dt == null || dt.Rows.Count < 1)
            {
                return null;
            }
            return Session.ListFromTable<CustomProperty>(dt);
        }

        public virtual System.Data.DataTable GetVipInfo(string VipId)
        {
            System.Data.DataTable dt = null;
            try
            {
                dt = DbUtil.ConvertTableFromReader(Get<CustomPropertyDao>().GetVipInfo(VipId));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        public virtual void InsertVipInfo(string VipId)
        {
            Get<CustomPropertyDao>().InsertVipInfo(VipId);
        }
        /// <summary>
        /// An empty change list returns without touching the DAO; a null list throws from Any.
        /// </summary>
        public virtual void UpdateVipInfo(string VipId, List<CustomProperty> UpdateStr)
        {
            if (UpdateStr.Any() == false)
            {
                return;
            }
            Get<CustomPropertyDao>().UpdateVipInfo(VipId, UpdateStr);
        }

        public virtual DataTable GetItemInfo(string ItemId)
        {
            DataTable dt = null;
            try
            {
                dt = DbUtil.ConvertTableFromReader(Get<CustomPropertyDao>().GetItemInfo(ItemId));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        public virtual void InsertItemInfo(string ItemId)
        {
            Get<CustomPropertyDao>().InsertItemInfo(ItemId);
        }
        public virtual void UpdateItemInfo(string ItemId, List<CustomProperty> UpdateStr)
        {
            if (UpdateStr.Any() == false)
            {
                return;
            }
            Get<CustomPropertyDao>().UpdateItemInfo(ItemId, UpdateStr);
        }



        /// <summary>
        /// Only Name and DefaultValue are changed, on the definition found by Id.
        /// </summary>
        public virtual void UpdateInfo(CustomProperty List)
        {
            Get<CustomPropertyDao>().UpdateInfo(List.Name, List.DefaultValue, List.Id);
        }


        public virtual int GetMaxOrder(string TableName)
        {
            return Get<CustomPropertyDao>().GetMaxOrder(TableName);
        }

        /// <summary>
        /// MaxLength is passed as text along with the table name, the property Id used as the
        /// column name, and the data type.
        /// </summary>
        public virtual void AddColumn(CustomProperty List)
        {
            Get<CustomPropertyDao>().AddColumn(List.TableName, List.Id, List.MaxLength.ToString(), List.DataType);
        }

        /// <summary>
        /// Any exception from the DAO is swallowed and reported as false; true means the call did
        /// not throw.
        /// </summary>
        public virtual bool DelRow(string id)
        {
            try
            {
                Get<CustomPropertyDao>().DelRow(id);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public virtual void UpdateVipAge(string VipId, string Age)
        {
            Get<CustomPropertyDao>().UpdateVipAge(VipId, Age);
        }
        //--进货数据
        public virtual DataTable GetPurchaseProInfo(string SupplierId)
        {
            DataTable dt = null;
            try
            {
                dt = DbUtil.ConvertTableFromReader(Get<CustomPropertyDao>().GetPurchaseProInfo(SupplierId));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        public virtual void InsertPurchaseProInfo(string SupplierId)
        {
            Get<CustomPropertyDao>().InsertPurchaseProInfo(SupplierId);
        }
        /// <summary>
        /// The changes come as a string; exactly "[]" is treated as no changes and skipped, while
        /// other text, including an empty string, is passed on.
        /// </summary>
        public virtual void UpdatePurchaseProInfo(string SupplierId, string UpdateStr)
        {
            if (UpdateStr == "[]")
            {
                return;
            }
            Get<CustomPropertyDao>().UpdatePurchaseProInfo(SupplierId, UpdateStr);
        }
        //-进货数据

        //--销售数据
        public virtual DataTable GetSalesProInfo(string SupplierId)
        {
            DataTable dt = null;
            try
            {
                dt = DbUtil.ConvertTableFromReader(Get<CustomPropertyDao>().GetSalesProInfo(SupplierId));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        public virtual void InsertSalesProInfo(string SupplierId)
        {
            Get<CustomPropertyDao>().InsertSalesProInfo(SupplierId);
        }
        /// <summary>
        /// Like UpdatePurchaseProInfo: exactly "[]" skips the DAO call.
        /// </summary>
        public virtual void UpdateSalesProInfo(string SupplierId, string UpdateStr)
        {
            if (UpdateStr == "[]")
            {
                return;
            }
            Get<CustomPropertyDao>().UpdateSalesProInfo(SupplierId, UpdateStr);
        }
        /// <summary>
        /// List-based variant keyed by customer id; an empty list writes nothing.
        /// </summary>
        public virtual void UpdateSalesProInfo2(string CustomerId, List<CustomProperty> UpdateStr)
        {
            if (UpdateStr.Any() == false)
            {
                return;
            }
            Get<CustomPropertyDao>().UpdateSalesProInfo2(CustomerId, UpdateStr);
        }
        //-销售数据

        //--门店数据
        public virtual DataTable GetBranchProInfo(string BranchId)
        {
            DataTable dt = null;
            try
            {
                dt = DbUtil.ConvertTableFromReader(Get<CustomPropertyDao>().GetBranchProInfo(BranchId));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        public virtual void InsertBranchProInfo(string BranchId)
        {
            Get<CustomPropertyDao>().InsertBranchProInfo(BranchId);
        }
        /// <summary>
        /// An empty list skips the DAO call.
        /// </summary>
        public virtual void UpdateBranchProInfo(string BranchId, List<CustomProperty> UpdateStr)
        {
            if (UpdateStr.Any() == false)
            {
                return;
            }
            Get<CustomPropertyDao>().UpdateBranchProInfo(BranchId, UpdateStr);
        }
        //-门店数据

    }
}
