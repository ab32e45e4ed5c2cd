/*
 * Business logic for BOM formulas: a header entity handled by the generic EntityBiz base, plus a
 * list of BOMEntry rows kept through BOMDao. AddEntry replaces the entry rows of one sheet by
 * deleting the old rows and then sending all new rows as one batch of INSERT statements. The read
 * methods turn DAO readers into DataTables. Delete removes entry rows before the header.
 * CheckDelete should be asked before Delete, because Delete itself does not check whether a
 * Processing record still points at the BOM.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoRa.Core;
using LanteTec.Dal;
using PelmeRa.Model;
using PelmeRa.Dal;
using LanteTec.Bll;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Bll
{
    public class BOMBiz : EntityBiz<BOMBiz,BOM>
    {
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [Transaction]
        public virtual bool AddEntry(List<BOMEntry> obj)
        {
             int ret=0;
             try
             {
                 if (obj.Count == 0)
                 {
                     return false;
                 }
                 string sql = string.Empty;
                 for (int i = 0; i < obj.Count; i++)
                 {
                     if (i == 0)
                     {
                         // Old entries are removed once, on the first pass, before any insert text
                         // is built, so a save fully replaces the sheet's rows instead of
                         // appending to them.
                         Get<BOMDao>().DeleteEntry(obj[0].SheetId);
                     }
                     // Each row adds one INSERT ending in ';', so three entries give three
                     // statements in a single string sent by one AddEntry call. MasterFlag is
                     // written as '1' or '0'.
                     sql += string.Format(@"Insert into BOMEntry ( SheetId
                                                            ,Sequence
                                                            ,ItemId                                                                                                                     
                                                            ,BOMQty                                                            
                                                            ,Flag   
                                                            ,MasterFlag
                                                       )
                                                           values('{0}','{1}','{2}','{3}','{4}','{5}');",
                                               SqlValue(obj[i].SheetId),
                                               SqlValue(obj[i].Sequence),
                                               SqlValue(obj[i].ItemId),
                                               SqlValue(obj[i].BOMQty),
                                               SqlValue(obj[i].Flag),
                                               obj[i].MasterFlag?"1":"0"
                                              );
                 }
                 ret=Get<BOMDao>().AddEntry(sql);
             }
             catch (Exception ex)
             {
                 throw ex;
             }
             return ret>0;
        }

        /// <summary>
        /// Turns any value into text for a quoted SQL literal by doubling single quotes, e.g.
        /// O'Brien becomes O''Brien. Convert.ToString gives an empty string for null.
        /// </summary>
        private static string SqlValue(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Reads the BOM header for the given sheet id and returns it as a DataTable.
        /// </summary>
        public virtual DataTable GetBOMInfoById(string sheetId) 
        {
            DataTable dt = new DataTable();
            try
            {
                dt = DbUtil.ConvertTableFromReader(Get<BOMDao>().GetBOMInfoById(sheetId));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// 通过名称获得BOM主表的信息
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public virtual DataTable GetBOMInfoByName(string sheetId)
        {
            DataTable dt = new DataTable();
            try
            {
                dt = DbUtil.ConvertTableFromReader(Get<BOMDao>().GetBOMInfoByName(sheetId));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        /// <summary>
        /// Lists BOM headers; strFilter is handed to the DAO unchanged, and the empty default asks
        /// for no extra filter.
        /// </summary>
        public virtual DataTable GetBOMInfo(string strFilter = "")
        {
            DataTable dt = new DataTable();
            try
            {
                dt = DbUtil.ConvertTableFromReader(Get<BOMDao>().GetBOMInfo(strFilter));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// 通过单据号,门店标识获得BOM表体信息
        /// </summary>
        /// <param name="sheetId"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public virtual DataTable GetEntryinfoBySheetId(string sheetId, string branchId="")
        {
            DataTable dt = new DataTable();
            try
            {
                dt = DbUtil.ConvertTableFromReader(Get<BOMDao>().GetEntryinfoBySheetId(sheetId, branchId));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// Entry rows go first, then the base class removes the header, so no entries are left for
        /// a deleted sheet.
        /// </summary>
        public override void Delete(string key)
        {
            Get<BOMDao>().DeleteEntry(key);
            base.Delete(key);
        }

        /// <summary>
        /// Returns false with a message when any Processing record has BOMId equal to key. All
        /// Processing records are loaded and searched in memory, e.g. key "B01" used by one
        /// processing sheet gives false and "BOM配方[B01]已在业务中被使用，不能删除。".
        /// </summary>
        public virtual bool CheckDelete(string key, out string msg)
        {
            bool ret = true;

            msg = string.Empty;

            //检查加工单是否存在.

            List<Processing> list = Session.ListAll<Processing>();
            if (list.Exists(p => p.BOMId == key))
            {
                msg = "BOM配方[" + key + "]已在业务中被使用，不能删除。";
                ret = false;
            }

            return ret;
        }
    }
}
