/*
 * Reads and replaces the rewards attached to a precision marketing sheet in
 * PrecisionMarketingGift. Type '1' rows reference a gift ticket class and Type '0' rows reference
 * a counter scheme. The two readers join to GiftTicketCls or CounterScheme to add names and turn
 * type codes into display text, and return open readers. BatchInsertObj rewrites the sheet's whole
 * set in one batch: a delete followed by one insert per list item.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Collections.Generic;

using LanteTec.Dal;
using ZalvoRa.Core;

using PelmeRa.Model;

namespace PelmeRa.Dal
{
	public class PrecisionMarketingGiftDao : BaseDao
	{
        /// <summary>
        /// 获取营销活动发送的赠券
        /// </summary>
        public IDataReader GetGiftTickets(string SheetId)
        {
            // GiftTicketType codes '0' and '2' map to their own labels. Every other value falls to
            // the else label, including NULL from a missing ticket class on the left join. The
            // same missing class also leaves Name NULL.
            string sql = @"select a.FlowId,
                                        a.GiftTicketClsId,
                                        b.Name,
                                        case b.GiftTicketType when '0' then '现金券' when '2' then '折扣券' else '商品券' end GiftTicketType,
                                        a.GiftNumber,a.GiftPeriodFlag,a.GiftBeginDate,a.GiftEndDate,a.GiftBeginValidDays,a.GiftValidDays 
                                        from PrecisionMarketingGift a left join GiftTicketCls b on a.GiftTicketClsId=b.Id
                                         where SheetId=@SheetId and Type='1'";
            return Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@SheetId", SheetId ?? "") });
        }
        /// <summary>
        /// 获取营销活动发送的计次卡
        /// </summary>
        public IDataReader GetCounters(string SheetId)
        {
            // CardType 0 shows TotalCount as text, and types 1–4 show the fixed unlimited text.
            // Any other CardType, e.g. 7, shows the invalid-type label.
            string sql = @"select a.CounterSchemeId,b.Name,case CardType when 0 then '计次卡' when 1 then '月卡' when 2 then '季卡' when 3 then '半年卡' when 4 then '年卡' else '无效类型' end CardTypeName,
                                                SumRetailPrice,case CardType when 0 then convert(nvarchar(50),TotalCount) else '不限' end TotalCountStr,DefaultValidDays
                                                 from dbo.PrecisionMarketingGift a left join CounterScheme b on a.CounterSchemeId=b.Id
                                                where Type='0' and sheetId=@SheetId";
            // Like GetGiftTickets, this hands an open reader to the caller, who closes it.
            return Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@SheetId", SheetId ?? "") });
        }
        /// <summary>
        /// 批量插入会员发放的优惠券列表
        /// </summary>
        public void BatchInsertObj(string SheetId, List<PrecisionMarketingGift> list) {
            // Deleting first makes the call a full replacement: an empty or null list leaves the
            // sheet with no gift rows.
            string sql = @"delete from PrecisionMarketingGift where SheetId=@SheetId;";
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@SheetId", SheetId ?? ""));
            if (list != null && list.Count > 0)
            {
                int index = 0;
                foreach (var item in list)
                {
                    // Every insert uses the shared @SheetId argument, not a per-item value. All
                    // rows therefore land on SheetId, and one item adds 9 parameters, so 3 items
                    // need 28 in total.
                    sql += string.Format(@"insert into PrecisionMarketingGift(sheetId, Type, CounterSchemeId, GiftTicketClsId, GiftNumber, GiftPeriodFlag, GiftBeginDate, GiftEndDate, GiftBeginValidDays, GiftValidDays) 
                                                values(@SheetId,@Type{0},@CounterSchemeId{0},@GiftTicketClsId{0},@GiftNumber{0},@GiftPeriodFlag{0},@GiftBeginDate{0},@GiftEndDate{0},@GiftBeginValidDays{0},@GiftValidDays{0});", 
                                                index);
                    // Every field, including dates and numbers, is bound as text via
                    // Convert.ToString. A null becomes "", and a DateTime becomes its
                    // current-culture string, which the server must convert.
                    parameters.Add(new SqlParameter("@Type" + index, Convert.ToString((object)item.Type)));
                    parameters.Add(new SqlParameter("@CounterSchemeId" + index, Convert.ToString((object)item.CounterSchemeId)));
                    parameters.Add(new SqlParameter("@GiftTicketClsId" + index, Convert.ToString((object)item.GiftTicketClsId)));
                    parameters.Add(new SqlParameter("@GiftNumber" + index, Convert.ToString((object)item.GiftNumber)));
                    parameters.Add(new SqlParameter("@GiftPeriodFlag" + index, Convert.ToString((object)item.GiftPeriodFlag)));
                    parameters.Add(new SqlParameter("@GiftBeginDate" + index, Convert.ToString((object)item.GiftBeginDate)));
                    parameters.Add(new SqlParameter("@GiftEndDate" + index, Convert.ToString((object)item.GiftEndDate)));
                    parameters.Add(new SqlParameter("@GiftBeginValidDays" + index, Convert.ToString((object)item.GiftBeginValidDays)));
                    parameters.Add(new SqlParameter("@GiftValidDays" + index, Convert.ToString((object)item.GiftValidDays)));
                    index++;
                }
            }
            Context.Execute(sql, parameters.ToArray());
        }
	}
}
