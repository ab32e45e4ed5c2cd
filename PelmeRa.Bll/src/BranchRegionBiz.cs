/*
 * Provides delete checks, bulk import, Id and name uniqueness checks, tree listing, next-Id lookup
 * and parent lookup for branch regions. Lookups go either through the session's SearchBy or
 * through BranchRegionDao, and ConvertTableFromReader turns the DAO's readers into DataTables.
 * Insert2 passes each row through the overridable Insert, so any override applies to every
 * imported row.
 */
using System.Collections.Generic;
using System;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Bll;
using System.Data;


namespace PelmeRa.Bll
{
    /// <summary>连锁机构区域表 的摘要说明。
    /// </summary>

    public class BranchRegionBiz : EntityBiz<BranchRegionBiz, BranchRegion>
    {
        /// <summary>
        /// 检测数据是否可以删除
        /// </summary>
        /// <param name="key">机构区域编码</param>
        public virtual bool CheckDelete(string key, out string msg)
        {
            bool tag = true;
            msg = string.Empty;
            CheckDelete oCheckDelete = new CheckDelete();
            oCheckDelete.Type = "BranchRegion";
            oCheckDelete.KeyValue = key;
            this.Session.ExecProc(oCheckDelete);
            // Only -1 blocks deletion and sets the message; any other return value leaves tag
            // true.
            if (oCheckDelete.RetParm == -1)
            {
                msg = "机构区域编码[" + key + "]已在业务中被使用，不能删除!";
                tag = false;
            }

            return tag;
        }
    

        /// <summary>
        /// 导入数据
        /// </summary>
        [Transaction]
        public virtual void Insert2(List<BranchRegion> obj)
        {
            // Rows are inserted in list order through this.Insert, under the method's Transaction
            // attribute; an empty list inserts nothing.
            foreach (BranchRegion model in obj)
            {
                this.Insert(model);
            }

        }


        public override void Insert(BranchRegion obj)
        {
            base.Insert(obj);
        }


         public virtual bool IsExistId(string id)
        {
            id = BaseUtil.VarToStr(id);
            BranchRegion model = Session.SearchBy<BranchRegion>("Id", id);
            return model != null && BaseUtil.VarToStr(model.Id) != "";
        }


        public virtual bool IsExistName(string id, string name, string parentId)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);
            BranchRegion model = Session.SearchBy<BranchRegion>("Name;ParentId", name, parentId);
            // Returns true only when a region with this name under the same parent has a different
            // Id, compared case-insensitively, so a region being edited does not clash with its
            // own record. Editing Id "a01" and finding "A01" returns false; finding "A02" returns
            // true.
            return model != null && BaseUtil.VarToStr(model.Id) != "" && BaseUtil.VarToStr(model.Id).ToLower() != BaseUtil.VarToStr(id).ToLower();
        }

        public virtual BranchRegion SearchById(string Id)
        {
            return Session.SearchBy<BranchRegion>("Id", Id);
        }


        public virtual System.Data.DataTable ListForTree(string where="")
        {
            return ConvertTableFromReader(this.Get<BranchRegionDao>().ListForTree(where));
        }

        /// <summary>
        /// With a schema, it makes one typed column per schema row and one table row per record,
        /// copying values by ordinal. With no schema, it makes a single RowsAffected column that
        /// holds reader.RecordsAffected. For example, two columns and three records give a table of
        /// two columns and three rows, and a non-query that changed five rows gives one row with 5.
        /// The reader is read to its end but stays with the caller.
        /// </summary>
        public static DataTable ConvertTableFromReader(System.Data.IDataReader reader)
        {
            DataTable tbl = new DataTable();
            tbl.Columns.Clear();

            DataTable tblSchema = reader.GetSchemaTable();
            if (tblSchema != null)
            {
                //有列属性
                for (int i = 0; i < tblSchema.Rows.Count; i++)
                {
                    DataRow row = tblSchema.Rows[i];
                    string colName = (string)row["ColumnName"];
                    Type colType = (Type)row["DataType"];
                    System.Data.DataColumn col = new DataColumn(colName, colType);
                    tbl.Columns.Add(col);
                }

                //读取数据
                while (reader.Read())
                {
                    DataRow row = tbl.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[i] = reader.GetValue(i);
                    }

                    tbl.Rows.Add(row);
                }
            }
            else
            {
                //只有行结果
                DataColumn col = new DataColumn("RowsAffected");
                tbl.Columns.Add(col);
                DataRow row = tbl.NewRow();
                row[0] = reader.RecordsAffected;
                tbl.Rows.Add(row);
            }

            // Marks every added row as unchanged, so the returned table carries no pending
            // changes.
            tbl.AcceptChanges();

            return tbl;
        }


        public virtual string GetMaxId(string ParentRegionNo,int levelLength)
        {
           return this.Get<BranchRegionDao>().GetMaxId(ParentRegionNo,levelLength);
        }


        /// <summary>
        /// 获取上一级的机构
        /// </summary>
        public virtual BranchRegion GetParentBranchRegion(string Id)
        {
            // Only the first mapped row is returned, and null is returned when the DAO query
            // yields no rows.
            List<BranchRegion> iList= this.Session.ListFromFree<BranchRegion>(this.Get<BranchRegionDao>().GetParentBranchRegion(Id));
            if (iList.Count > 0)
            { 
                return iList[0]; 
            }
            
            return null;
        }

    }
}
