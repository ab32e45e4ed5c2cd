/*
 * Stores and reads CashAppModel records in the CashAppModel table of the base database.
 * DeleteCashAppModel empties the whole table. InsertCashAppModel sends a whole list as one batch
 * of INSERT statements, which InsertCashAppModelStr builds with per-row numbered parameters.
 * GetCashAppModelList reads every row back into models, turning the numeric and date columns back
 * into typed values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Quanerel.Core;
using JalnoVo;

namespace MiraRen
{
    /// <summary>
    /// The class keeps no state of its own; each method calls the inherited SQLiteHelper execute
    /// methods directly.
    /// </summary>
    public class CashAppModelDAO : SQLiteHelper
    {
        #region 删除数据
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <returns></returns>
        public bool DeleteCashAppModel()
        {
            // Any exception from the delete is rethrown, so the method returns true only when the
            // statement ran without error.
            try
            {
                string sqlStr = string.Format(" delete from CashAppModel;");

                List<SQLiteParameter> parameterList = new List<SQLiteParameter>();

                // With no WHERE clause every row is removed, and an empty parameter array is
                // passed because the statement has no placeholders.
                ExecuteNonQuery_Base(sqlStr, parameterList.ToArray());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }
        #endregion

        #region 插入数据

        /// <summary>
        /// A null list skips the database call and still returns true; any failure while building
        /// or running the batch is rethrown to the caller.
        /// </summary>
        public bool InsertCashAppModel(List<CashAppModel> CashAppModels)
        {
            try
            {
                if (CashAppModels != null)
                {
                    string result = string.Empty;
                    // The SQL text comes back through the ref string and the values through the
                    // returned list, so both come from one pass over the models and stay in step.
                    List<SQLiteParameter> parameterList = InsertCashAppModelStr(CashAppModels, ref result);
                    ExecuteNonQuery_Base(result, parameterList.ToArray());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;

        }

        public List<SQLiteParameter> InsertCashAppModelStr(List<CashAppModel> CashAppModels,ref string result)
        {
            List<SQLiteParameter> parameterList = new List<SQLiteParameter>();
            #region 拼接sql
            for (int i = 0; i < CashAppModels.Count; i++)
            {
                // One INSERT with 24 columns is added per model, so three models give three
                // statements in one string, bound by 72 parameters.
                result += string.Format(@"INSERT INTO CashAppModel (
                               Id,
                                Value,
                                PlugName,
                                AutoUpdateName,
                                FileName1,
                                FileName2,
                                DeleteItem,
                                Match,
                                ConfigureName,
                                CopyRight,
                                ProductName,
                                Reasons,
                                WindowClassName,
                                WindowTitle,
                                Search,
                                Strategy,
                                Other,
                                TriggerTime,
                                PeakPeriod,
                                Probability,
                                XQExecuteFlag,
                                FromInstanceName,
                                DelRegTitle,
                                CreateTime
                           )
                           VALUES (
                               @Id{0},
                                @Value{0},
                                @PlugName{0},
                                @AutoUpdateName{0},
                                @FileName1{0},
                                @FileName2{0},
                                @DeleteItem{0},
                                @Match{0},
                                @ConfigureName{0},
                                @CopyRight{0},
                                @ProductName{0},
                                @Reasons{0},
                                @WindowClassName{0},
                                @WindowTitle{0},
                                @Search{0},
                                @Strategy{0},
                                @Other{0},
                                @TriggerTime{0},
                                @PeakPeriod{0},
                                @Probability{0},
                                @XQExecuteFlag{0},
                                @FromInstanceName{0},
                                @DelRegTitle{0},
                                @CreateTime{0}
                           );", i);
                parameterList.Add(new SQLiteParameter(string.Format("@Id{0}", i), CashAppModels[i].Id));
                parameterList.Add(new SQLiteParameter(string.Format("@Value{0}", i), CashAppModels[i].Value));
                parameterList.Add(new SQLiteParameter(string.Format("@PlugName{0}", i), CashAppModels[i].PlugName));
                parameterList.Add(new SQLiteParameter(string.Format("@AutoUpdateName{0}", i), CashAppModels[i].AutoUpdateName));
                parameterList.Add(new SQLiteParameter(string.Format("@FileName1{0}", i), CashAppModels[i].FileName1));
                parameterList.Add(new SQLiteParameter(string.Format("@FileName2{0}", i), CashAppModels[i].FileName2));
                parameterList.Add(new SQLiteParameter(string.Format("@DeleteItem{0}", i), CashAppModels[i].DeleteItem));
                parameterList.Add(new SQLiteParameter(string.Format("@Match{0}", i), CashAppModels[i].Match));
                parameterList.Add(new SQLiteParameter(string.Format("@ConfigureName{0}", i), CashAppModels[i].ConfigureName));
                parameterList.Add(new SQLiteParameter(string.Format("@CopyRight{0}", i), CashAppModels[i].CopyRight));
                parameterList.Add(new SQLiteParameter(string.Format("@ProductName{0}", i), CashAppModels[i].ProductName));
                parameterList.Add(new SQLiteParameter(string.Format("@Reasons{0}", i), CashAppModels[i].Reasons));
                parameterList.Add(new SQLiteParameter(string.Format("@WindowClassName{0}", i), CashAppModels[i].WindowClassName));
                parameterList.Add(new SQLiteParameter(string.Format("@WindowTitle{0}", i), CashAppModels[i].WindowTitle));
                parameterList.Add(new SQLiteParameter(string.Format("@Search{0}", i), CashAppModels[i].Search));
                parameterList.Add(new SQLiteParameter(string.Format("@Strategy{0}", i), CashAppModels[i].Strategy));
                parameterList.Add(new SQLiteParameter(string.Format("@Other{0}", i), CashAppModels[i].Other));
                parameterList.Add(new SQLiteParameter(string.Format("@TriggerTime{0}", i), CashAppModels[i].TriggerTime));
                parameterList.Add(new SQLiteParameter(string.Format("@PeakPeriod{0}", i), CashAppModels[i].PeakPeriod));
                parameterList.Add(new SQLiteParameter(string.Format("@Probability{0}", i), CashAppModels[i].Probability));
                parameterList.Add(new SQLiteParameter(string.Format("@XQExecuteFlag{0}", i), CashAppModels[i].XQExecuteFlag));
                parameterList.Add(new SQLiteParameter(string.Format("@FromInstanceName{0}", i), CashAppModels[i].FromInstanceName));
                parameterList.Add(new SQLiteParameter(string.Format("@DelRegTitle{0}", i), CashAppModels[i].DelRegTitle));
                // CreateTime is not taken from the model: each row is stamped with the current
                // local time as a "yyyy-MM-dd HH:mm:ss" string, so rows built across a second
                // boundary can get different times.
                parameterList.Add(new SQLiteParameter(string.Format("@CreateTime{0}", i), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            }
            #endregion
            return parameterList;
        }

        #endregion

        #region 查询数据
        /// <summary>
        /// 获取CashAppModel列表
        /// </summary>
        /// <returns></returns>
        public List<CashAppModel> GetCashAppModelList()
        {
            List<CashAppModel> SysSettingModelList = new List<CashAppModel>();
            // No ORDER BY is given, so rows come back in whatever order SQLite returns them.
            string sqlStr = @"   SELECT Id,
                                        Value,
                                        PlugName,
                                        AutoUpdateName,
                                        FileName1,
                                        FileName2,
                                        DeleteItem,
                                        Match,
                                        ConfigureName,
                                        CopyRight,
                                        ProductName,
                                        Reasons,
                                        WindowClassName,
                                        WindowTitle,
                                        Search,
                                        Strategy,
                                        Other,
                                        TriggerTime,
                                        PeakPeriod,
                                        Probability,
                                        XQExecuteFlag,
                                        FromInstanceName,
                                        DelRegTitle,
                                        CreateTime
                                  FROM CashAppModel";
            // Null is passed as the parameter set because the query has no placeholders; the
            // reader is disposed when the loop ends.
            using (IDataReader read = ExecuteReader_Base(sqlStr, null))
            {
                while (read.Read())
                {
                    CashAppModel Model = new CashAppModel();
                    // Text columns go through the inherited GetString helper, while Match, Search,
                    // TriggerTime, Probability, XQExecuteFlag and FromInstanceName go through
                    // BaseUtil.VarToInt and CreateTime through BaseUtil.VarToDate.
                    Model.Id = GetString(read["Id"]);
                    Model.Value = GetString(read["Value"]);
                    Model.PlugName = GetString(read["PlugName"]);
                    Model.AutoUpdateName = GetString(read["AutoUpdateName"]);
                    Model.FileName1 = GetString(read["FileName1"]);
                    Model.FileName2= GetString(read["FileName2"]);
                    Model.DeleteItem = GetString(read["DeleteItem"]);
                    Model.Match = BaseUtil.VarToInt(read["Match"]);
                    Model.ConfigureName = GetString(read["ConfigureName"]);
                    Model.CopyRight = GetString(read["CopyRight"]);
                    Model.ProductName = GetString(read["ProductName"]);
                    Model.Reasons = GetString(read["Reasons"]);
                    Model.WindowClassName = GetString(read["WindowClassName"]);
                    Model.WindowTitle = GetString(read["WindowTitle"]);
                    Model.Search = BaseUtil.VarToInt(read["Search"]);
                    Model.Strategy = GetString(read["Strategy"]);
                    Model.Other = GetString(read["Other"]);
                    Model.TriggerTime = BaseUtil.VarToInt(read["TriggerTime"]);
                    Model.PeakPeriod = GetString(read["PeakPeriod"]);
                    Model.Probability = BaseUtil.VarToInt(read["Probability"]);
                    Model.XQExecuteFlag = BaseUtil.VarToInt(read["XQExecuteFlag"]);
                    Model.FromInstanceName = BaseUtil.VarToInt(read["FromInstanceName"]);
                    Model.DelRegTitle = GetString(read["DelRegTitle"]);
                    Model.CreateTime = BaseUtil.VarToDate(read["CreateTime"]);
                 
                    SysSettingModelList.Add(Model);
                }
            }
            // An empty table gives an empty list, not null.
            return SysSettingModelList;
        }
        #endregion

    }
}
