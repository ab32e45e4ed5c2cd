/*
 * Inserts and looks up account pay records by sheet number, using the session's search and
 * filtered-list calls.
 */
using PelmeRa.Model;
using PelmeRa.Dal;
using PelmeRa.Model.Account;
using LanteTec.Model;
using LanteTec.Bll;
using LanteTec.Dal;
using System.Collections.Generic;
using ZalvoRa.Core;
namespace PelmeRa.Bll.Account
{
    public class EvtatixAccoutBiz : EntityBiz<EvtatixAccoutBiz, evtatix_t_account_pay_info>
    {
        public override void Insert(evtatix_t_account_pay_info obj)
        {
           
            base.Insert(obj);
        }

        
        /// <summary>
        /// 通过SheetNo判断记录是否在数据库存在
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public virtual bool IsExistId(string sheetNo)
        {
            // The sheet number is normalised with VarToStr before the search.
            sheetNo = BaseUtil.VarToStr(sheetNo);
            evtatix_t_account_pay_info entity = this.Session.SearchBy<evtatix_t_account_pay_info>("sheetNo", sheetNo);
            // A found record whose sheetNo is empty still counts as not existing.
            if (entity != null && BaseUtil.VarToStr(entity.sheetNo) != "")
            {
                return true;
            }
            return false;
        }

        public virtual List<evtatix_t_account_pay_info> SearchEvtatixAccout(string sheetNo)
        {
            EntityParams _params = new EntityParams();
            // The filter refers to the table alias a, and the sheet number is inserted as a
            // literal through SqlUtil.GetSQLValue.
            _params.SqlFilter = " 1=1 and (a.sheetNo=" + SqlUtil.GetSQLValue(sheetNo) + " )";          
            return this.Session.ListByParams<evtatix_t_account_pay_info>(_params);
        }
       
	
    }
}
