/*
 * Business logic for league grades: batch insertion under one transaction, a delete check done by
 * a stored procedure, existence checks by id and by name, and a tree listing. Insert2 routes each
 * grade through the overridable Insert, so the whole batch runs under the Transaction attribute.
 * ListForTree converts a DAO reader with a schema-copying ConvertTableFromReader and disposes the
 * reader afterwards.
 */
using System;
using System.Collections.Generic;
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
using System.Data;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    public class LeagueGradeBiz : EntityBiz<LeagueGradeBiz, LeagueGrade>
    {
        /// <summary>
        /// 保存信息
        /// </summary>
        /// <param name="obj"></param>
        [Transaction]
        public virtual void Insert2(List<LeagueGrade> obj)
        {
            // An empty list inserts nothing; a null list throws NullReferenceException at the
            // foreach.
            foreach (LeagueGrade enity in obj)
            {
                Insert(enity);
            }
        }

        /// <summary>
        /// 保存信息
        /// </summary>
        /// <param name="obj"></param>
        public override void Insert(LeagueGrade obj)
        {
            base.Insert(obj);
        }

        public virtual bool CheckDelete(string id)
        {
            // RetParm is read after ExecProc, so the procedure writes its answer back into the
            // same object; any value other than 1 gives false.
            CheckDelete result = new CheckDelete();//判断明细
            result.Type = "LeagueGrade";
            result.KeyValue = id;
            Session.ExecProc(result);
            //结果true表示可以删除，false表示不允许删除
            return result.RetParm == 1;
        }

        public override void Delete(string key)
        {
            // Deletes straight through the session and does not call CheckDelete itself, so the
            // delete check happens only when a caller runs it first.
            Session.Delete<LeagueGrade>(key);
        }

        /// <summary>
        /// 检查是否已存在该记录
        /// </summary>
        /// <returns></returns>
        public virtual bool IsExistId(string id)
        {
            // The id is normalized by VarToStr before the search, and a record found with an empty
            // Id still counts as absent.
            id = BaseUtil.VarToStr(id);
            LeagueGrade entity = Session.SearchBy<LeagueGrade>("Id", id);
            return ((entity != null) && (BaseUtil.VarToStr(entity.Id) != ""));
        }
        /// <summary>
        /// 检查是否已存在该记录
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public virtual bool IsExistName(string id, string name)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);
            // A name match is a conflict only when it belongs to another record. Ids are compared
            // case-insensitively, so editing A01 and finding the name on a01 returns false, while
            // finding it on A02 returns true.
            LeagueGrade entity = Session.SearchBy<LeagueGrade>("Name", name);
            return ((entity != null) && (BaseUtil.VarToStr(entity.Id) != "") && BaseUtil.VarToStr(entity.Id).ToLower() != BaseUtil.VarToStr(id).ToLower());
        }

        public virtual DataTable ListForTree()
        {
            using (IDataReader reader = Get<LeagueGradeDao>().ListForTree())
            {
                return ConvertTableFromReader(reader);
            }
        }

        /// <summary>
        /// Same conversion as the branch price class: columns copied from the schema by name and
        /// type, rows copied by ordinal, or a single RowsAffected row when there is no schema.
        /// </summary>
        public static DataTable ConvertTableFromReader(IDataReader reader)
        {
            DataTable schemeTable = new DataTable();

            schemeTable.Columns.Clear();
            DataTable dt = reader.GetSchemaTable();

            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow drow = dt.Rows[i];
                    DataColumn dcol = new DataColumn((string)drow["ColumnName"], (Type)drow["DataType"]);
                    schemeTable.Columns.Add(dcol);
                }
                while (reader.Read())
                {
                    DataRow drow = schemeTable.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        drow[i] = reader.GetValue(i);
                    }
                    schemeTable.Rows.Add(drow);
                }
            }
            else
            {
                //无结果集时用DataTable返回所影响的行数
                DataColumn dcol = new DataColumn("RowsAffected");
                schemeTable.Columns.Add(dcol);
                DataRow drow = schemeTable.NewRow();
                drow[0] = reader.RecordsAffected;
                schemeTable.Rows.Add(drow);
            }

            schemeTable.AcceptChanges();

            return schemeTable;
        }
    }
}
