/*
 * Serves a sheet page for gift-ticket activities of type "2", covering the list filter, new and
 * loaded entities, gift-ticket lookup by id and the save of a new activity. Send checks the input,
 * builds an insert statement for the header and a DataTable of detail rows, then passes both to
 * the entry business proxy, header first. Both the list filter and the lookup build SQL text by
 * hand, escaping quotes through SqlStr. Update and delete rights are switched off, so activities
 * are only created here.
 */
using ZalvoRa.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Bll.Promotion;
using PelmeRa.Model.Account;
using PelmeRa.Model.Promotion;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Promotion
{
    public class GiftTicketActivityController : SheetPageController<GiftTicketActivityM>
    {
        protected override string GetFuncId()
        {
            return "0364";
        }

        /// <summary>
        /// Default date range for the list comes from the session user's query-day settings.
        /// </summary>
        protected override object OnLoadListPage()
        {
            return new
            {
                dateBegin = user.SheetQueryDaysBegin,
                dateEnd   = user.SheetQueryDaysEnd,
            };
        }

        /// <summary>
        /// Takes the base permissions and turns off delete and update, so saved activities cannot
        /// be edited or removed from this page.
        /// </summary>
        protected override PowerItem GetLoadPower()
        {
            PowerItem power = base.GetLoadPower();
            power.CanDelete = false;
            power.CanUpdate = false;

            return power;
        }

        protected override  string OnSqlFilter(dynamic obj)
        {
            string Id            = obj.Id;
            string Name          = obj.Name;
            string OperDateFrom  = obj.OperDateFrom;
            string OperDateTo    = obj.OperDateTo;

            // Starting with " 1=1 " lets each helper append its condition with "and" whether or
            // not earlier ones were added.
            string q = " 1=1 ";
            SqlUtil.AndQDoubleLike(ref q, "a.Id", BaseUtil.VarToStr(Id));
            SqlUtil.AndQDoubleLike(ref q, "a.Name", BaseUtil.VarToStr(Name));

            // An empty From date falls back to a fixed early date and an empty To date to ten
            // years after today, so leaving both blank matches every operation date.
            DateTime dateFrom = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
            DateTime dateTo   = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);

            SqlUtil.AndQSmallDate(ref q, "a.operDate", dateFrom.ToString("yyyy-MM-dd"), dateTo.ToString("yyyy-MM-dd"));  //单据日期
            // Keeps only type '2', the same type Send inserts and OnNewEntity requests ids for,
            // and only branches returned by Sys_Fn_Select_OperatorBranch for the session user.
            q += " and a.ActivityType = '2' and a.OperBranchId in (select * from Sys_Fn_Select_OperatorBranch('" + SqlStr(Sess.User.ID) + "')) ";
            return q;
        }


        protected override void OnNewEntity(GiftTicketActivityM entity)
        {
            // Detail starts as an empty list so the page and Send's count check work on a list,
            // not null.
            entity.Id       = GiftTicketActivityMBiz.Proxy.GetGiftTicketActivityId("2");
            entity.Detail   = new List<GiftTicketActivityEntryM>();

        }

        /// <summary>
        /// Loads detail rows whose SheetId equals the entity id; a null result becomes an empty
        /// list.
        /// </summary>
        protected override void OnLoadEntity(GiftTicketActivityM entity)
        {
            ///礼券活动明细 
            EntityParams entryParams = new EntityParams()
            {
                SqlFilter = ("a.SheetId = " + SqlUtil.GetSQLValue(entity.Id))
            };
            List<GiftTicketActivityEntryM> detailList = GiftTicketActivityEntryMBiz.Proxy.ListByParams(entryParams);
            entity.Detail = detailList ?? new List<GiftTicketActivityEntryM>();        
      
        }

        protected override object OnGetDataById(object queryParam, dynamic param)
        {  
            string ids = param.Ids;
            // Ids arrive as one semicolon-separated string, for example "A1;B2" gives two ids.
            return QueryGiftTickets(ids.Split(';').ToList());
        }

        public override object OnGetDataByIds(dynamic obj)
        {
            string ids = obj.Param.Ids;
            return QueryGiftTickets(ids.Split(';').ToList());
        }

        /// <summary>
        /// Returns null for a null or empty list. Otherwise each id is quoted and escaped into an
        /// IN list, so ["A1","B'2"] becomes ('A1','B''2'). Ids with no matching ticket simply
        /// produce no row, and dates are written as yyyy-MM-dd.
        /// </summary>
        private DataTable QueryGiftTickets(List<string> idList)
        {
            if (idList == null || idList.Count == 0)
                return null;

            DataTable table = new DataTable();
            table.Columns.Add("GiftTicketId");
            table.Columns.Add("StatusName");
            table.Columns.Add("GiftBeginDate");
            table.Columns.Add("GiftEndDate");

            string filter = "(" + string.Join(",", idList.Select(i => string.Format("'{0}'", SqlStr(i)))) + ")";
            EntityParams entParams = new EntityParams() { SqlFilter = "a.Id in " + filter };
            List<GiftTicketM> giftTickets = GiftTicketMBiz.Proxy.ListByParams(entParams);

            for (int i = 0; i < giftTickets.Count; i++)
            {
                DataRow dr = table.NewRow();
                dr["GiftTicketId"] = giftTickets[i].Id;
                dr["StatusName"] = giftTickets[i].StatusName;
                dr["GiftBeginDate"] = giftTickets[i].BeginDate.ToString("yyyy-MM-dd");
                dr["GiftEndDate"] = giftTickets[i].EndDate.ToString("yyyy-MM-dd");
                table.Rows.Add(dr);
            }
            return table;
        }

        /// <summary>
        /// Status stays Fail, with a message, at the first failed check, in this order: name,
        /// ticket class, detail rows, duplicate name. Success is set only after both proxy calls
        /// return.
        /// </summary>
        public ObjResult Send(GiftTicketActivityM entity)
        {   
            ObjResult Msg = new ObjResult { Status = (int)WebMsgType.Fail };
            
            ///校验活动名称是否为空
            if (string.IsNullOrEmpty(entity.Name))
            {
                Msg.Msg = "活动名称不能为空。";
                return Msg;
            }
            ///校验礼券类别是否为空
            if (string.IsNullOrEmpty(entity.GiftTicketClsId))
            {
                Msg.Msg = "礼券类别不能为空。";
                return Msg;
            }
            ///校验活动明细
            if (entity.Detail == null || entity.Detail.Count == 0)
            {
                Msg.Msg = "请选择要发放的礼券。";
                return Msg;
            }
            if (GiftTicketActivityMBiz.Proxy.IsExistName(entity.Name))
            {//判断活动名是否已存在
                Msg.Msg = "该活动名称已存在。";
                return Msg;
            }

            ///礼券发放活动主表
            string sql = string.Format(@"insert into GiftTicketActivity(Id,Name,ActivityType,GiftTicketClsId,ActivityStatus,OperId,OperDate, OperBranchId,Remark) VALUES  ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')"
            , SqlStr(entity.Id), SqlStr(entity.Name), "2", SqlStr(BaseUtil.DecodeKeyAsStr(entity.GiftTicketClsId)), "0", SqlStr(Sess.User.ID), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), SqlStr(Sess.User.OperBranchId), SqlStr(entity.Remark));

            // The header insert above stores type "2", status "0", the current time and the user's
            // branch. Each detail row copies one entry and is stamped with the same decoded class
            // id as the header.
            DataTable table = new DataTable();
            table.Columns.Add("GiftTicketId");
            table.Columns.Add("GiftBeginDate");
            table.Columns.Add("GiftEndDate");
            table.Columns.Add("GiftTicketClsId");
            foreach (GiftTicketActivityEntryM item in entity.Detail)
            {
                DataRow dr = table.NewRow();
                dr["GiftTicketId"] = item.GiftTicketId;
                dr["GiftBeginDate"] = item.GiftBeginDate;
                dr["GiftEndDate"] = item.GiftEndDate;
                dr["GiftTicketClsId"] = BaseUtil.DecodeKeyAsStr(entity.GiftTicketClsId);
                table.Rows.Add(dr);
            }

            // The header is saved before the detail rows, and both are keyed by entity.Id.
            GiftTicketActivityEntryMBiz.Proxy.UpdateGiftTicketActivityEntry(sql);    //保存礼券活动
            GiftTicketActivityEntryMBiz.Proxy.SaveGiftTicketActivityEntry(table, entity.Id); //保存礼券活动明细

            Msg.Status = (int)WebMsgType.Success;

            return Msg;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal; null stays null.
        /// </summary>
        private static string SqlStr(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
