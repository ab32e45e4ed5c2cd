/*
 * Lists online operators by paging info, a raw SQL filter, and lists of operator ids, login times
 * and IPs. OnlineOperatorDao builds the query, and Session.ListFromFree maps its result into
 * OnlineOperator objects.
 */
using System;
using System.Collections.Generic;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll.SysManagement
{
    public class OnlineOperatorBiz : EntityBiz<OnlineOperatorBiz, OnlineOperator>
    { 
        public virtual List<OnlineOperator> ListBySqlParams(IPagerInfo PagerInfo, string SqlFilter, List<string> OnlineOperIDs, List<DateTime> LoginDateTimes, List<string> LoginIPs) 
        {
            return Session.ListFromFree<OnlineOperator>(Get<OnlineOperatorDao>().ListByParamsD(PagerInfo, SqlFilter, OnlineOperIDs, LoginDateTimes, LoginIPs));
        }
    }
}
