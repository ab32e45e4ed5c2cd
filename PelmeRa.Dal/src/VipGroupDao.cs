/*
 * Data access for member groups. It maintains VipGroupEntry conditions and VipGroupSetting
 * attributes per sheet, generates the next group number, and checks whether gift ticket activities
 * reference a group. It also assigns a salesman to the active members of a group. The save methods
 * run a delete-then-insert batch with index-suffixed parameters in one Execute, so the saved list
 * replaces what was stored. AddVipGroupSetting only inserts and adds to existing settings, while
 * DeleteVipGroupEntry clears both tables for a sheet.
 */
using PelmeRa.Model;
using LanteTec.Dal;
using System;
using System.Text;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Linq;
using System.Collections.Generic;

namespace PelmeRa.Dal
{
	public class VipGroupDao : BaseDao
	{
        /// <summary>
        /// 删除分组条件表及会员关系表
        /// </summary>
        public void DeleteVipGroupEntry(string SheetId)
        {
            // Both deletes run in one batch with a single shared parameter.
            Context.Execute("delete from VipGroupEntry where SheetId=@SheetId; delete from VipGroupSetting where sheetId=@SheetId;", new SqlParameter[] { new SqlParameter("@SheetId", SheetId ?? "") });
        }
        /// <summary>
        /// 获取最大的分组编号
        /// </summary>
        public string GetVipGroupNo()
        {
            string sql = string.Format("SELECT MAX(Id) FROM dbo.VipGroup");
            // The maximum Id is read as a string so that its length can drive the padding below.
            string id = BaseUtil.VarToStr(Context.GetScalar(sql));
            // With no groups yet, numbering starts at "000001".
            if (string.IsNullOrEmpty(id)) return "000001";
            // The increment is zero-padded to the old length: "000123" gives "000124". When the
            // number gains a digit, e.g. "999", the result is "1000" and grows longer.
            return (BaseUtil.VarToInt(id) + 1).ToString().PadLeft(id.Length, '0');

        }
        /// <summary>
        /// 该分组是否已经被使用了(用于赠券活动时判断该分组是否被使用了)
        /// </summary>
        public bool IsUsed(string id)
        {
            // This is a substring match on SendGroup: any activity whose SendGroup contains the id
            // counts, so id "1" also matches a SendGroup holding "12". An empty id matches every
            // non-null SendGroup.
            string sql = "select count(1) from GiftTicketActivity where ActivityType='1' and SendGroup like '%' + @Id + '%'";
            return BaseUtil.VarToInt(Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@Id", id ?? "") })) > 0;
        }
        /// <summary>
        /// 该分组是否已有赠券活动发放记录
        /// </summary>
        public bool IsSendGift(string id)
        {
            // Uses the same substring match as IsUsed, but the inner join also requires at least
            // one GiftTicketActivityEntry row for the activity.
            string sql = @"
                SELECT COUNT(1) 
                  FROM dbo.GiftTicketActivity a
            INNER JOIN dbo.GiftTicketActivityEntry b ON b.SheetId = a.Id 
                 WHERE a.ActivityType='1' and a.SendGroup like '%' + @Id + '%'";
            return BaseUtil.VarToInt(Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@Id", id ?? "") })) > 0;
        }

        /// <summary>
        /// 通过会员分组给会员分配导购员
        /// </summary>
        /// <param name="VipGroupId">会员分组Id</param>
        /// <param name="SaleManId">销售员Id</param>
        /// <param name="OperId">操作者Id</param>
        public void AssignSalesMan(string VipGroupId, string SaleManId, string OperId)
        {
            StringBuilder sb = new StringBuilder();
            // The log insert runs before the update so that OldSaleManId still holds each member's
            // previous SalesMan; reversed, it would record the new value. The filter on v.Status
            // limits it to members with Status '2', and a member with no salesman is logged with
            // ''.
            sb.Append(@"insert into VipSaleManFlow(VipId,OldSaleManId,NewSaleManId,OperId,OperDate)
                                            select t.VipId,Isnull(v.SalesMan,''),@SaleManId,@OperId,GETDATE()  from VipGroupRelation t 
                                            left join Vip v on t.VipId=v.Id  
                                            where t.VipGroupId=@VipGroupId and v.Status='2';");
            // The update targets the same member set as the log: group members with Status '2'.
            sb.Append(@"update Vip  set SalesMan=@SaleManId 
                                   where  exists (select 1 from VipGroupRelation t  where t.VipGroupId=@VipGroupId and t.VipId=Vip.Id) and Vip.Status='2'");
            Context.Execute(sb.ToString(), new SqlParameter[]
            {
                new SqlParameter("@VipGroupId", VipGroupId ?? ""),
                new SqlParameter("@SaleManId", SaleManId ?? ""),
                new SqlParameter("@OperId", OperId ?? "")
            });

        }

        /// <summary>
        /// 添加会员分组审核属性
        /// </summary>
        public void AddVipGroupSetting(List<VipGroupSetting> list)
        {
            // Nothing is deleted first, so these rows are added to existing settings. The list
            // must not be null, because the foreach would throw.
            StringBuilder sb = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            int index = 0;
            foreach (var item in list)
            {
                sb.AppendFormat("insert into VipGroupSetting (sheetId,Condition,SettingType,DetailKey) values (@SheetId{0},@Condition{0},@SettingType{0},@DetailKey{0});", index);
                parameters.Add(new SqlParameter("@SheetId" + index, Convert.ToString((object)item.SheetId)));
                parameters.Add(new SqlParameter("@Condition" + index, Convert.ToString((object)item.Condition)));
                // SettingType is bound as its own value, so its database type is inferred from the
                // .NET type.
                parameters.Add(new SqlParameter("@SettingType" + index, item.SettingType));
                parameters.Add(new SqlParameter("@DetailKey" + index, Convert.ToString((object)item.DetailKey)));
                index++;
            }
            Context.Execute(sb.ToString(), parameters.ToArray());
        }
        /// <summary>
        /// 保存会员分组条件
        /// </summary>
        public void SaveVipGroupEntryList(string sheetId, List<BaseVipGroupEntry> list)
        {
            StringBuilder sb = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            // The delete uses the sheetId argument, while each insert binds the item's own
            // SheetId; an item with a different SheetId is stored under that sheet.
            sb.Append("delete from VipGroupEntry where sheetId=@SheetId;");
            parameters.Add(new SqlParameter("@SheetId", sheetId ?? ""));
            if (list != null && list.Any())
            {
                int index = 0;
                list.ForEach(e =>
                {
                    // Statements are concatenated with no semicolon between them; each begins with
                    // INSERT, which SQL Server parses as a new statement.
                    sb.AppendFormat(@"INSERT INTO VipGroupEntry(SheetId, Condition, Value1, Value2, Value3, Value4, Value5) 
                                                        VALUES(@SheetId{0},@Condition{0},@Value1_{0},@Value2_{0},@Value3_{0},@Value4_{0},@Value5_{0})", index);
                    // Convert.ToString of a null object gives "", so missing condition values are
                    // stored as empty strings.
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
        /// 保存会员分组审核属性
        /// </summary>
        public void SaveVipGroupSettingList(string SheetId, List<BaseVipGroupSetting> list)
        {
            StringBuilder sb = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            // Same delete-then-insert replacement as SaveVipGroupEntryList, applied to
            // VipGroupSetting. A null or empty list just clears the sheet's settings.
            sb.Append("delete from VipGroupSetting where sheetId=@SheetId;");
            parameters.Add(new SqlParameter("@SheetId", SheetId ?? ""));
            if (list != null && list.Any())
            {
                int index = 0;
                foreach (var item in list)
                {
                    sb.AppendFormat("insert into VipGroupSetting(sheetId,Condition,SettingType,DetailKey) values (@SheetId{0},@Condition{0},@SettingType{0},@DetailKey{0});", index);
                    parameters.Add(new SqlParameter("@SheetId" + index, Convert.ToString((object)item.SheetId)));
                    parameters.Add(new SqlParameter("@Condition" + index, Convert.ToString((object)item.Condition)));
                    parameters.Add(new SqlParameter("@SettingType" + index, item.SettingType));
                    parameters.Add(new SqlParameter("@DetailKey" + index, Convert.ToString((object)item.DetailKey)));
                    index++;
                }
            }
            Context.Execute(sb.ToString(), parameters.ToArray());
        }
	}
}
