/*
 * Reads and writes the SysHotKeyConfig table, where each row ties a function id to a key code, a
 * key name and descriptive text. LoadAll turns every row into a SysHotKeyConfig and stores null
 * for KeyCode when the column is blank. BatchUpdate takes such a list back and handles each entry
 * on its own: it probes whether a row with that FuncId exists, then updates that row or inserts a
 * new one. The constructor calls CreateConnectionString_Base, and both methods then work only
 * through the _Base helper calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalnoVo;
using System.Data;
using System.Data.SQLite;
using Quanerel.Core;

namespace MiraRen
{
      //<summary>
      //表[SysHotKeyConfig]数据存取类
      //</summary>
    public class SysHotKeyConfigDao : SQLiteHelper
    {
        /// <summary>
        /// Runs CreateConnectionString_Base once per instance, before LoadAll or BatchUpdate can
        /// issue any _Base query.
        /// </summary>
        public SysHotKeyConfigDao()
        {
            CreateConnectionString_Base();
        }

        public List<SysHotKeyConfig> LoadAll()
        {
            List<SysHotKeyConfig> listConfigs = new List<SysHotKeyConfig>();
            string sql = "select * from SysHotKeyConfig";
            using (IDataReader reader = ExecuteReader_Base(sql))
            {
                while (reader.Read())
                {
                    SysHotKeyConfig config = new SysHotKeyConfig()
                    {
                        FuncId = GetInt32(reader["funcId"]),
                        FuncName = GetString(reader["FuncName"]),
                        KeyName = GetString(reader["KeyName"]),
                        FuncDesc = GetString(reader["FuncDesc"]),
                    };
                    // KeyCode is nullable. A DBNull cell's ToString gives an empty string, so both
                    // a missing value and a whitespace-only value become null instead of going
                    // through GetInt32. BatchUpdate later writes that null back as SQL Null.
                    if (string.IsNullOrEmpty(reader["KeyCode"].ToString().Trim()))
                      config.KeyCode = null;
                    else
                      config.KeyCode = GetInt32(reader["KeyCode"]);                  
                    listConfigs.Add(config);
                }
            }
            return listConfigs;
        }

        public void BatchUpdate(List<SysHotKeyConfig> hotKeyConfigs)
        {
            foreach (SysHotKeyConfig config in hotKeyConfigs)
            {
               // FuncId is an int and is placed straight into the SQL text. The one-row probe only
               // decides between the update and insert branches; its contents are never read.
               string sql="select 1 from SysHotKeyConfig where FuncId="+config.FuncId;
               DataSet ds=ExecuteDataSet_Base(sql);
                string updateSql="";
                List<SQLiteParameter> paras = new List<SQLiteParameter>();
                paras.Add(new SQLiteParameter("@FuncName", config.FuncName));
                paras.Add(new SQLiteParameter("@KeyName", config.KeyName));
                paras.Add(new SQLiteParameter("@FuncDesc", config.FuncDesc));
               // An existing row is updated by FuncId, and otherwise a new row is inserted.
               // KeyCode goes into the SQL as literal text, with a missing value written as the
               // keyword Null. For example, KeyCode 112 gives KeyCode=112, and no KeyCode gives
               // KeyCode=Null. The string fields are bound as parameters.
               if(ds.Tables[0].Rows.Count>0)
               {
                   updateSql=string.Format(@"update SysHotKeyConfig set KeyCode={0},KeyName=@KeyName,FuncDesc=@FuncDesc,FuncName=@FuncName where funcId={1}",
                       config.KeyCode.HasValue?config.KeyCode.ToString():"Null", 
                       config.FuncId);
               }
               else
               {
                   updateSql=string.Format(@"insert into SysHotKeyConfig(FuncId,FuncName,KeyCode,KeyName,FuncDesc) values({0},@FuncName,{1},@KeyName,@FuncDesc)",
                        config.FuncId,config.KeyCode.HasValue?config.KeyCode.ToString():"Null");
               }
                // One parameter list serves both branches, because the update and the insert both
                // use @FuncName, @KeyName and @FuncDesc.
                ExecuteNonQuery_Base(updateSql, paras.ToArray());
            }
        }
    }
}
