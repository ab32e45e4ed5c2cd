/*
 * Loads grid data for a semicolon-separated id list through OnGetDataById and, for imports, passes
 * each loaded row with its matching comma-split import record from session to SetImportValue (and,
 * per id, SetCellValue). With a non-empty UnionKey it makes one call for all ids and returns that
 * call's ObjResult. Otherwise it calls once per id and merges the results into one DataTable or a
 * list of entities, depending on what the first non-null result was. The session import list is
 * read by position, so its order must match the ids.
 */
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PelmeRa.Web.Controllers.Page
{
    public partial class SheetPageController<T> : ListPageController<T> where T : Entity
    {

        /// <summary>
        /// 表格控件根据ID获取数据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual object OnGetDataByIds(dynamic obj)
        {
            string parentId = obj.Param.Ids;
            string[] ids = parentId.Split(';');
            System.Type type = null;

            System.Data.DataTable newDt = new System.Data.DataTable();
            List<Entity> newEntityList = new List<Entity>();

            //判断是导入还是设置
            string importType = obj.type != null ? obj.type : "0";
            // Any obj.type other than "1", including a missing one (defaulted to "0"), is treated
            // as a settings request, not an import.
            bool isImport = (importType == "1");

            //导入记录id
            List<string> lstModel = ExtSessions.SessionExt(this).Get<List<string>>(ENTRY_LIST_SESS_ID);

            List<EditCols> lstCols = ExtSessions.SessionExt(this).Get<List<EditCols>>("EditColList");
            //是否进入导入方法
            obj.Param.IsImport = isImport;

            // Union mode: one call covers all ids, and its result is returned instead of being
            // merged per id.
            if (obj.UnionKey != "")
            {
                obj.QueryParam.Id = parentId;
                if (isImport)
                {
                    // For an import, the ids come from the session import records, not the
                    // request. For example, records "A,1" and "B,2" give "A;B".
                    StringBuilder sbIds = new StringBuilder();
                    for (int m = 0; m < lstModel.Count; m++)
                    {
                        sbIds.Append(lstModel[m].Split(',')[0]);
                        sbIds.Append(";");
                    }
                    parentId = sbIds.ToString().Substring(0, sbIds.Length - 1);
                    obj.QueryParam.Id = parentId;
                    obj.Param.Ids = parentId;

                    ObjResult objResult = OnGetDataById(obj.QueryParam, obj.Param);
                    object datatable = objResult.Data;
                    type = datatable.GetType();
                    if (type.Name == "DataTable")
                    {
                        System.Data.DataTable dt = (System.Data.DataTable)datatable;

                        //判断有没有返回行，并填充数据
                        if (dt.Rows.Count > 0)
                        {
                            // For these sheet types the loaded table is returned without applying
                            // any import values.
                            if (BaseUtil.VarToStr(obj.Param.SheetType).ToUpper() == "SZ" || BaseUtil.VarToStr(obj.Param.SheetType).ToUpper() == "DD" || BaseUtil.VarToStr(obj.Param.SheetType).ToUpper() == "ST")
                            {
                                objResult.Data = dt;
                                return objResult;
                            }

                            // Rows and import records are matched in order, and offset counts
                            // records skipped so far. With records A,B,C and rows A,C: row 0
                            // matches A; row 1 meets B, so offset becomes 1 and the row is retried
                            // against C.
                            int offset = 0;
                            for (int s = 0; s < dt.Rows.Count; s++)
                            {
                                System.Data.DataRow loadedRow = dt.Rows[s];
                                int index = s + offset;
                                if (index >= lstModel.Count)
                                {
                                    break;
                                }
                                // A record's key is its first comma field up to any '#', compared
                                // trimmed with the row's ItemId.
                                if (BaseUtil.VarToStr(lstModel[index].Split(',')[0].Split('#')[0]).Trim() == BaseUtil.VarToStr(loadedRow["ItemId"]).Trim())
                                {
                                    //填充值
                                    SetImportValue(loadedRow, lstModel[index].Split(','), lstCols, BaseUtil.VarToStr(obj.Param.SheetType), BaseUtil.VarToStr(obj.Param.BranchId));
                                }
                                else
                                {
                                    offset++;
                                    // Decrementing s makes the loop's increment revisit the same
                                    // row against the next record.
                                    s--;
                                }
                            }
                        }
                        objResult.Data = dt;
                    }
                    return objResult;
                }
                return OnGetDataById(obj.QueryParam, obj.Param);
            }

            // Here each id is looked up separately. During an import, index i also selects the
            // import record, so ids and records must line up by position.
            for (int i = 0; i < ids.Count(); i++)
            {
                obj.QueryParam.Id = ids[i];
                obj.Param.IsImport = isImport;

                object entity = null;
                if (isImport && lstModel.Count > 0)
                {
                    obj.QueryParam.Ids = lstModel[i].Split(',')[0];
                    // A record key of "#" or empty means no lookup, so entity stays null for this
                    // id.
                    if (obj.QueryParam.Ids != "#" && obj.QueryParam.Ids != "")
                    {
                        entity = OnGetDataById(obj.QueryParam, obj.Param);
                    }
                }
                else
                {
                    entity = OnGetDataById(obj.QueryParam, obj.Param);
                }

                // The first non-null result fixes the result kind: its table becomes the merge
                // target, or its entity starts the list.
                if (type == null)
                {
                    if (entity != null)
                    {
                        type = entity.GetType();
                        if (type.Name == "DataTable")
                        {
                            System.Data.DataTable entityDt = (System.Data.DataTable)entity;

                            //判断有没有返回行，并填充数据
                            if (entityDt != null && entityDt.Rows.Count > 0)
                            {
                                System.Data.DataRow entityDr = entityDt.Rows[0];

                                if (isImport)
                                {
                                    //填充值
                                    SetImportValue(entityDr, lstModel[i].Split(','), lstCols, "", "");
                                    SetCellValue(entityDr);
                                }
                            }
                            // The whole first table, with all its rows, becomes the merge target.
                            // Later ids add only their first row.
                            newDt = entityDt;
                        }
                        else
                        {
                            newEntityList.Add((Entity)entity);
                        }
                    }
                    continue;
                }

                //在此合并表格
                if (type != null && type.Name == "DataTable")
                {
                    System.Data.DataTable entityDataTable = (System.Data.DataTable)entity;
                    //判断有没有返回行，并填充数据
                    if (entityDataTable != null && entityDataTable.Rows.Count > 0)
                    {
                        System.Data.DataRow newDataRow = entityDataTable.Rows[0];

                        if (isImport)
                        {
                            //填充值
                            SetImportValue(newDataRow, lstModel[i].Split(','), lstCols, "", "");
                            SetCellValue(newDataRow);
                        }
                        // Only the values are copied, because a DataRow that still belongs to
                        // another table cannot be added here.
                        newDt.Rows.Add(newDataRow.ItemArray);
                    }
                }
                else
                {
                    newEntityList.Add((Entity)entity);
                }
            }

            // If every lookup returned null, type is still null and an empty entity list is
            // returned.
            if (type != null && type.Name == "DataTable")
            {
                return newDt;
            }
            else
            {
                return newEntityList;
            }
        }
    }
}
