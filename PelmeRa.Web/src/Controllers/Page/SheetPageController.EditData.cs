/*
 * Maps spreadsheet import rows onto a DataTable row and serves a POST endpoint that returns edit
 * data for a pick query. SetImportValue walks the editable-column list alongside the entry array,
 * checking number and date cells, filling blank number cells with defaults that depend on the
 * sheet type, and for BP sheets reading system stock by batch. GetEditData calls GetPickData and
 * only reloads by id when exactly one record matches; otherwise it returns the list or an
 * ObjResult message. CombineTable and SetCellValue are virtual hooks that do nothing here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using System.Web;
using System.Runtime.CompilerServices;
using LanteTec.Model;
using System.Web.Http;
using PelmeRa.Bll;
using Aspose.Cells;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;


namespace PelmeRa.Web.Controllers.Page
{
    public partial class SheetPageController<T> : ListPageController<T> where T : Entity
    {
        /// <summary>
        /// Returns the table unchanged; subclasses may override it to reshape the table.
        /// </summary>
        protected virtual DataTable CombineTable(DataTable dt)
        {
            return dt;
        }
        /// <summary>
        /// 数据表赋值
        /// </summary>
        /// <param name="dr">表单行</param>
        /// <param name="entry">Excel表行</param>
        /// <param name="editColList">可编辑数据列集</param>
        protected void SetImportValue(DataRow dr, string[] entry, List<EditCols> editColList, string SheetType = "", string branchId = "")
        {
            // Accepts an optional minus sign, digits and an optional fraction, so "-12.50" matches
            // while "1e3", ".5" and "1,000" do not.
            string regex = @"^(-?\d+)(\.\d+)?$";
            // Starts at 1 because entry[0] is not mapped; column n of editColList reads
            // entry[n+1], so entry needs at least editColList.Count + 1 elements or indexing
            // throws.
            Int32 i = 1;
            foreach (EditCols edit in editColList)
            {
                if (entry[i].ToString().Trim() != "")
                {
                    if (edit.type == "number")
                    {
                        Regex r = new Regex(regex, RegexOptions.None);

                        if (r.IsMatch(entry[i].Trim()))
                        {
                            dr[edit.key] = entry[i].Trim();
                        }
                        else
                        {
                            // Non-numeric text is stored as "0" rather than rejected.
                            dr[edit.key] = "0";
                        }
                    }
                    else if (edit.type == "date")
                    {
                        // IsDate uses DateTime.Parse, so what counts as a valid date depends on
                        // the current culture.
                        if (IsDate(entry[i]))
                        {
                            dr[edit.key] = entry[i];
                        }
                        else
                        {
                            // An unparseable date is written as an empty string.
                            dr[edit.key] = "";
                        }
                    }
                    else
                    {
                        // Other column types are copied as they are, without trimming.
                        dr[edit.key] = entry[i];
                    }
                }
                else if (edit.type == "number")
                {
                    // A blank number cell keeps the row's existing value unless that value is
                    // empty or zero, in which case a sheet-type default is applied below.
                    decimal curPrice = default(decimal);
                    if (dr[edit.key] != null && !string.IsNullOrEmpty(dr[edit.key].ToString()))
                    {
                        curPrice = Convert.ToDecimal(dr[edit.key]);
                    }
                    if (edit.type == "number" && curPrice == decimal.Zero)
                    {
                        if (SheetType == "PO" || SheetType=="PI")
                        {
                            // For PO and PI sheets, SubAmt is rebuilt from ActualPrice ×
                            // ReceiveQty × UnitFactor only when all three columns exist and
                            // ActualPrice is nonzero; for example, 2.5 × 4 × 1 gives 10, which is
                            // passed to VarToFloat with 2.
                            if (dr.Table.Columns.Contains("ReceiveQty") && dr.Table.Columns.Contains("ActualPrice") && dr.Table.Columns.Contains("UnitFactor") && Convert.ToDecimal(dr["ActualPrice"]) != decimal.Zero)
                            {
                                if (edit.key == "SubAmt")
                                {
                                    dr[edit.key] = (BaseUtil.VarToFloat(BaseUtil.VarToFloat(dr["ActualPrice"]) *
                                        BaseUtil.VarToFloat(dr["ReceiveQty"]) *
                                        BaseUtil.VarToFloat(dr["UnitFactor"])
                                        , 2)).ToString();
                                }
                                else
                                {
                                    dr[edit.key] = "0";
                                }
                            }
                            else
                            {
                                dr[edit.key] = "0";
                            }
                        }
                        else if (SheetType == "PA")
                        {
                            if (edit.key == "NewRetailPrice" || edit.key == "NewDeliveryPrice" || edit.key == "NewSalesPrice" || edit.key == "NewVipPrice" || edit.key == "NewVipPrice2" || edit.key == "NewVipPrice3" || edit.key == "NewVipPrice4" || edit.key == "NewVipPrice5" || edit.key == "NewMinRetailPrice")
                            {
                                // For PA sheets, the new-price columns are set to DBNull so they
                                // stay empty instead of becoming zero.
                                dr[edit.key] = DBNull.Value;
                            }
                            else
                            {
                                dr[edit.key] = "0";
                            }
                        }
                        else
                            dr[edit.key] = "0";
                    }
                }

                //盘点单导入，如果数据包含批号，则取数据库对应批号的系统库存
                if (SheetType == "BP")
                {
                    // Runs for every column whether or not its cell was blank, but acts only on
                    // BatchId once it is filled; ItemId is read from the row as it stands at that
                    // moment.
                    if (edit.key == "BatchId" && !string.IsNullOrEmpty(branchId) && BaseUtil.VarToStr(dr["BatchId"]).Length > 0)
                    {
                        EntityParams q = new EntityParams();
                        // Single quotes are doubled in each value before it is joined into the SQL
                        // filter text.
                        q.SqlFilter = " a.BatchId = '" + Convert.ToString(dr["BatchId"]).Replace("'", "''") + "' and a.ItemId = '" + Convert.ToString(dr["ItemId"]).Replace("'", "''") + "' and BranchId ='" + branchId.Replace("'", "''") + "' ";
                        BatchManagementStock entity = BatchManagementStockBiz.Proxy.SearchByParams(q);
                        int quantityPrecision = Sess.User.SystemQuantityPrecision;
                        if (entity != null)
                        {
                            // Formats the stock quantity using the user's quantity precision, so a
                            // precision of 2 turns 5 into "5.00"; if no matching batch is found,
                            // SystemQty is left unchanged.
                            string stockQtyText = entity.StockQty.ToString("f" + quantityPrecision);
                            dr["SystemQty"] = stockQtyText;
                        }                     
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Reports whether DateTime.Parse accepts the text; any exception counts as false.
        /// </summary>
        private Boolean IsDate(string strDate)
        {
            try
            {
                DateTime.Parse(strDate);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Empty per-row hook that subclasses can override.
        /// </summary>
        protected virtual void SetCellValue(DataRow dr)
        {
          
        
        }

        /// <summary>
        /// 获取数据，并刷新缓冲区。
        /// </summary>
        [AcceptVerbs("Post")]
        public object GetEditData(dynamic obj)
        {
            PagedList res = GetPickData(obj);
            //当唯一的时候。
            if (res.TotalCount == 1)
            {
                DataTable dt = cb_InitializeDataSource(obj);

                // Goes on when there is no table or it has rows; an empty table returns the pick
                // list as it is.
                if (dt == null || dt.Rows.Count > 0)
                {
                    List<Entity> res2 = new List<Entity>();
                    if (obj.Param == null)
                    {
                        // Forces IsImport to false whether or not a Param object was supplied.
                        JObject param = JObject.Parse("{IsImport:false}");
                        obj.Param = param;
                    }
                    else
                        obj.Param.IsImport = false;
                    object entity = res.DataList;
                    // When the pick result is not final, the record is loaded by id; a non-empty
                    // UnionKey returns that result directly.
                    if (!res.IsFinish)
                    {
                        entity = OnGetDataById(obj.QueryParam, obj.Param);
                        if (obj.QueryParam.UnionKey != "")
                        {
                            return entity;
                        }
                    }
                    // Chooses the reply by runtime type name: a table or an ObjResult is returned
                    // as it is.
                    if (entity.GetType().Name == "DataTable")
                    {
                        //如果找到的是Table，并不刷新。
                        return entity;
                    }
                    else if (entity.GetType().Name == "ObjResult")
                    {
                        return (ObjResult)entity;
                    }
                    else
                    {
                        // Anything else is cast to Entity and wrapped in a one-item list; a value
                        // that is not an Entity throws InvalidCastException.
                        Entity ent = (Entity)entity;
                        res2.Add(ent);

                        return res2;
                    }

                }
                else
                {
                    return res.DataList;
                }
            }
            else if (res.IsUniqueChildItem)
            {
                // Single graded child items and batch items are turned away with a Status 0
                // message instead of edit data.
                return new ObjResult { Status = 0, Msg = "等级子商品不管理库存，请输入等级主商品。" };
            }
            else if (res.IsUniqueBatchItem)
            {
                return new ObjResult { Status = 0, Msg = "批次商品请在批次商品盘点单中盘点。" };
            }
            else
                return res.DataList;
        }

    }
}
