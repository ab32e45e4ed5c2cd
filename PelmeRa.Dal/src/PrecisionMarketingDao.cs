/*
 * Stores and removes the child rows of a precision marketing sheet. The two save methods build one
 * SQL batch: first a delete of the sheet's existing rows, then one insert per item with parameter
 * names suffixed by the item's index. That batch goes to a single Execute call, so a null or empty
 * list leaves the sheet with no rows in that table. Delete clears the sheet from five related
 * tables in one batch.
 */
using System.Collections.Generic;
using LanteTec.Dal;
using System;
using System.Text;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Linq;
using PelmeRa.Model;

namespace PelmeRa.Dal
{
	public class PrecisionMarketingDao : BaseDao
	{
        /// <summary>
        /// 保存精准营销审核属性
        /// </summary>
        public void AddPrecisionMarketingSetting(string SheetId, List<BaseVipGroupSetting> list)
        {
            StringBuilder sb = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            // The delete uses the SheetId argument, while each insert binds the item's own
            // SheetId. An item whose SheetId differs from the argument is therefore written under
            // its own sheet.
            sb.Append("delete from PrecisionMarketingSetting where sheetId=@SheetId;");
            parameters.Add(new SqlParameter("@SheetId", SheetId ?? ""));
            if (list != null && list.Any())
            {
                int index = 0;
                foreach (var item in list)
                {
                    // The index suffix keeps parameter names unique within the batch: two items
                    // produce @SheetId0…@DetailKey0 and @SheetId1…@DetailKey1.
                    sb.AppendFormat("insert into PrecisionMarketingSetting (sheetId,Condition,SettingType,DetailKey) values (@SheetId{0},@Condition{0},@SettingType{0},@DetailKey{0});", index);
                    // Convert.ToString on a null object returns "", so missing values are stored
                    // as empty strings.
                    parameters.Add(new SqlParameter("@SheetId" + index, Convert.ToString((object)item.SheetId)));
                    parameters.Add(new SqlParameter("@Condition" + index, Convert.ToString((object)item.Condition)));
                    // SettingType is passed as its own value rather than converted to text, so
                    // SqlParameter infers the database type from its .NET type.
                    parameters.Add(new SqlParameter("@SettingType" + index, item.SettingType));
                    parameters.Add(new SqlParameter("@DetailKey" + index, Convert.ToString((object)item.DetailKey)));
                    index++;
                }
            }
            Context.Execute(sb.ToString(), parameters.ToArray());
        }

        /// <summary>
        /// 保存精准营销条件
        /// </summary>
        public void AddPrecisionMarketingEntryList(string sheetId, List<BaseVipGroupEntry> list)
        {
            StringBuilder sb = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            sb.Append("delete from PrecisionMarketingEntry where sheetId=@SheetId;");
            parameters.Add(new SqlParameter("@SheetId", sheetId ?? ""));
            if (list != null && list.Any())
            {
                int index = 0;
                list.ForEach(e =>
                {
                    // The inserts are appended with no semicolon between them; each begins with
                    // INSERT, so SQL Server still parses them as separate statements.
                    sb.AppendFormat(@"INSERT INTO PrecisionMarketingEntry(SheetId, Condition, Value1, Value2, Value3, Value4, Value5) 
                                                        VALUES(@SheetId{0},@Condition{0},@Value1_{0},@Value2_{0},@Value3_{0},@Value4_{0},@Value5_{0})", index);
                    parameters.Add(new SqlParameter("@SheetId" + index, Convert.ToString((object)e.SheetId)));
                    parameters.Add(new SqlParameter("@Condition" + index, Convert.ToString((object)e.Condition)));
                    parameters.Add(new SqlParameter("@Value1_" + index, Convert.ToString((object)e.Value1)));
                    parameters.Add(new SqlParameter("@Value2_" + index, Convert.ToString((object)e.Value2)));
                    parameters.Add(new SqlParameter("@Value3_" + index, Convert.ToString((object)e.Value3)));
                    parameters.Add(new SqlParameter("@Value4_" + index, Convert.ToString((object)e.Value4)));
                    parameters.Add(new SqlParameter("@Value5_" + index, Convert.ToString((object)e.Value5)));
                    index++;
                });
            }
            Context.Execute(sb.ToString(), parameters.ToArray());
        }
        /// <summary>
        /// 删除主表，分店授权表，会员类型授权表和条件表
        /// </summary>
        public void Delete(string sheetId) {
            // All five deletes share one @SheetId parameter; a table holding no rows for the sheet
            // is simply unaffected.
            string strsql = @"delete from SheetVipClsGrant where SheetId=@SheetId;
                                         delete from SheetBranchGrant where SheetId=@SheetId;
                                         delete from PrecisionMarketingEntry where SheetId=@SheetId;
                                         delete from PrecisionMarketingSetting where SheetId=@SheetId;
                                         delete from PrecisionMarketingGift where SheetId=@SheetId;";
            Context.Execute(strsql, new SqlParameter[] { new SqlParameter("@SheetId", sheetId ?? "") });
        }
	}
}
