/*
 * Queries and updates delivery notes. listByParamsD and OnGetTotalData build the same SELECT over
 * DeliveryNote, joined to branch, operator, retail sale, payment and consignee rows. Both filter
 * it by a caller-supplied WHERE fragment, an optional single-column LIKE, the sheet type and the
 * operator's granted branches. The first returns rows, paged or not, and can also fill a totals
 * table; the second returns only the totals. UpdateFlag, Update and getUpdate write fields back as
 * quoted literals, and updateO2OStatus changes an order's status locally and then reports it to a
 * remote service through GetUrl.
 */
using System;
using System.Linq;
using System.Text;
using PelmeRa.Model;
using ZalvoRa.Core;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using System.Net;
using System.IO;

namespace PelmeRa.Bll.Delivery
{
    public class DeliveryNoteDao:BaseDao
    {
        /// <summary>
        /// Returns the matching notes. When tableRef is given, it is also filled with one totals
        /// row computed before any paging, so the totals cover every matching note and not just the
        /// current page.
        /// </summary>
        public IDataReader listByParamsD(IPagerInfo info, string fieldName, string fieldValue, string SheetType ,string OperId,string SqlFilter ,DataTableRef tableRef = null)
        {
            StringBuilder sql = new StringBuilder();
            // OrderChangePrice is the negated PayAmt of the voucher's RetailPay row with PayWay
            // 'Y', or 0 when there is none. StatusName maps Status codes '0' to '4' to display
            // text. A null Status is read as '0', and any other code gives NULL.
            sql.Append(@"    select a.Id as Id
                                  ,a.[Type]
                                  ,a.[VoucherId]
                                  ,a.BranchId as BranchId
                                  ,[DCBranchId]
                                  ,a.[OperId]
                                  ,a.[OperDate]
                                  ,[OrderAmt]
                                  ,-1*isnull(Pay.PayAmt,0) as OrderChangePrice
                                  ,[ReceivalAmt]
                                  ,[DeliveryOper]
                                  ,[OperId1]
                                  ,[OperDate1]
                                  ,[Payee]
                                  ,[SheetAmt]
                                  ,[RetailPayFlowId]
                                  ,[OperId2]
                                  ,[OperDate2]
                                  ,d.Name as DCBranchName
                                  ,c.Name as BranchName
                                  ,a.Status as Status
                                  ,retail.O2oOrderno as O2oOrderno
                                  ,retailCustomer.ConMemo as Memo
                                  ,retailCustomer.Consignee as Consignee
                                  ,retailCustomer.ConAddr as ConAddr
                                  ,retailCustomer.ConMobile as ConMobile
                                  ,ISNULL(retailCustomer.SendDate,'') as SendDate
                                  ,deliveryOper.Name as DeliveryName
                                  ,deliveryOper.Tel as DeliveryTel
                                  ,g.Name as OperName1
                                  ,payee.Name as PayeeName
                                  ,o.Name as OperName2
                                  ,(case isNull(a.Status,'0') 
                                    when '0' then '未送货'
                                    when '1' then '送货中'
                                    when '2' then '取消送货'
                                    when '3' then '已送货'
                                    when '4' then '退订'end) as StatusName
                              FROM DeliveryNote a ");
            sql.Append(@"       left join Branch c on c.Id = a.BranchId  ");
            sql.Append(@"       left join Branch d on d.Id = a.DCBranchId   ");
            sql.Append(@"       left join Operator g on g.Id = a.OperId1  ");
            sql.Append(@"       left join Operator o on o.Id = a.OperId2  ");
            sql.Append(@"       left join Operator deliveryOper on deliveryOper.Id = a.DeliveryOper   ");
            sql.Append(@"       left join Operator payee on payee.Id = a.Payee  ");
            sql.Append(@"       LEFT JOIN Retail retail ON a.VoucherId=retail.Id  ");
            sql.Append(@"       LEFT JOIN vip vipInfo ON retail.VipId=vipInfo.Id  ");
            sql.Append(@"       LEFT JOIN RetailPay  Pay on a.VoucherId=Pay.SheetId and Pay.PayWay='Y'  ");
            sql.Append(@"       left join RetailCustomer retailCustomer on retailCustomer.SheetId = a.VoucherId  ");
            sql.Append(" where ");
            // The caller's fragment goes in verbatim as the first predicate. Without one, " 1=1 "
            // takes its place, so every later piece can start with "and".
            if (!String.IsNullOrEmpty(SqlFilter) && SqlFilter != "")
            {
                sql.Append(SqlFilter);
            }
            else
            {
                sql.Append(" 1=1 ");
            }
            // A null fieldName passes the != "" check, but IsColumnName rejects it. The name is
            // spliced unquoted, which is why the check is needed. The value is wrapped for a
            // contains match: VoucherId and R01 give "and a.VoucherId like '%R01%'".
            if (fieldName != "" && fieldValue != "" && IsColumnName(fieldName))
            {
                sql.Append("and a." + fieldName + " like " + Quote("%" + fieldValue + "%") + " ");
            }
            sql.Append(string.Format(@" and a.Type ={0} ", Quote(SheetType)));
            // Keeps a note only if some grant row of the operator has a trimmed BranchId that
            // occurs anywhere inside the note's BranchId. For example, a grant for 01 also admits
            // branch 0105.
            sql.Append(string.Format(@" and (select count(1) from OperatorBranchGrant where OperId ={0} and charindex(rtrim(ltrim(BranchId)), a.BranchId) > 0) > 0 ", Quote(OperId)));

            if (tableRef != null)
            {
                // Wraps the whole filtered query and sums the amount columns. OrderChangePrice is
                // a constant 0 in this row rather than a sum.
                DataTable dtTotalData = ZalvoRa.Core.DbUtil.ConvertTable(this.Context.GetRecordReader("select sum(a.OrderAmt) as OrderAmt,0 as OrderChangePrice,sum(a.ReceivalAmt) as ReceivalAmt,sum(a.SheetAmt) as SheetAmt from (" + sql.ToString()+")as a"));
                tableRef.Table = dtTotalData;
            }
            
            // With no pager info, the full result is returned in the query's natural order,
            // without the OperDate sort.
            if (info == null)
            {
                return Context.GetRecordReader(sql.ToString(), null);
            }
            else
            {
                AutoPagerByTop adp = new AutoPagerByTop(Context);
                // For paging, the query is wrapped with a newest-first OperDate order and handed
                // to AutoPagerByTop with Id as the key column. The SqlTable it returns is what
                // gets executed.
                SqlTable st = new SqlTable("select * from (" + sql.ToString() + ") a where 1=1 order by a.OperDate desc ", null, "Id");
                st = adp.Convert(st, info);
                return Context.GetRecordReader(st);
            }
        }


        /// <summary>
        /// Builds the same filtered query as listByParamsD, without OrderChangePrice and without
        /// the ISNULL on SendDate, and returns a one-row totals table. Here, empty and null
        /// fieldName or fieldValue are both treated as absent.
        /// </summary>
        public DataTable OnGetTotalData(IPagerInfo PagerInfo, string fieldName, string fieldValue, string SheetType, string OperId, string SqlFilter)
        {
            StringBuilder sql = new StringBuilder();


            sql.Append(@"    select a.Id as Id
                                  ,a.[Type]
                                  ,a.[VoucherId]
                                  ,a.BranchId as BranchId
                                  ,[DCBranchId]
                                  ,a.[OperId]
                                  ,a.[OperDate]
                                  ,[OrderAmt]
                                  ,[ReceivalAmt]
                                  ,[DeliveryOper]
                                  ,[OperId1]
                                  ,[OperDate1]
                                  ,[Payee]
                                  ,[SheetAmt]
                                  ,[RetailPayFlowId]
                                  ,[OperId2]
                                  ,[OperDate2]
                                  ,d.Name as DCBranchName
                                  ,c.Name as BranchName
                                  ,a.Status as Status
                                  ,retail.O2oOrderno as O2oOrderno
                                  ,retailCustomer.ConMemo as Memo
                                  ,retailCustomer.Consignee as Consignee
                                  ,retailCustomer.ConAddr as ConAddr
                                  ,retailCustomer.ConMobile as ConMobile
                                  ,retailCustomer.SendDate as SendDate
                                  ,deliveryOper.Name as DeliveryName
                                  ,deliveryOper.Tel as DeliveryTel
                                  ,g.Name as OperName1
                                  ,payee.Name as PayeeName
                                  ,o.Name as OperName2
                                  ,(case isNull(a.Status,'0') 
                                    when '0' then '未送货'
                                    when '1' then '送货中'
                                    when '2' then '取消送货'
                                    when '3' then '已送货'
                                    when '4' then '退订'end) as StatusName
                              FROM DeliveryNote a ");
            sql.Append(@"       left join Branch c on c.Id = a.BranchId  ");
            sql.Append(@"       left join Branch d on d.Id = a.DCBranchId   ");
            sql.Append(@"       left join Operator g on g.Id = a.OperId1  ");
            sql.Append(@"       left join Operator o on o.Id = a.OperId2  ");
            sql.Append(@"       left join Operator deliveryOper on deliveryOper.Id = a.DeliveryOper   ");
            sql.Append(@"       left join Operator payee on payee.Id = a.Payee  ");
            sql.Append(@"       LEFT JOIN Retail retail ON a.VoucherId=retail.Id  ");
            sql.Append(@"       LEFT JOIN vip vipInfo ON retail.VipId=vipInfo.Id  ");
            sql.Append(@"       LEFT JOIN RetailPay  Pay on a.VoucherId=Pay.SheetId and Pay.PayWay='Y'  ");
            sql.Append(@"       left join RetailCustomer retailCustomer on retailCustomer.SheetId = a.VoucherId  ");
            sql.Append(" where ");
            if (!String.IsNullOrEmpty(SqlFilter) && SqlFilter != "")
            {
                sql.Append(SqlFilter);
            }
            else
            {
                sql.Append(" 1=1 ");
            }
            if (!string.IsNullOrEmpty(fieldName) && !string.IsNullOrEmpty(fieldValue) && IsColumnName(fieldName))
            {
                sql.Append("and a." + fieldName + " like " + Quote("%" + fieldValue + "%") + " ");
            }
            sql.Append(string.Format(@" and a.Type ={0} ", Quote(SheetType)));
            sql.Append(string.Format(@" and (select count(1) from OperatorBranchGrant where OperId ={0} and charindex(rtrim(ltrim(BranchId)), a.BranchId) > 0) > 0 ", Quote(OperId)));

            AutoPagerByTop AdpBySqlServer = new AutoPagerByTop(this.Context);
            SqlTable sqlTable1 = new SqlTable("select * from (" + sql.ToString() + ") a where 1=1 order by a.OperDate desc ", null, "Id");
            // The pager's GetSqlMain text is appended directly after the sum list below. That text
            // therefore has to read as the rest of a SELECT statement following its column list.
            string sqlMain = AdpBySqlServer.GetSqlMain(sqlTable1);

            // OrderChangePrice is again a constant 0, matching the totals row of listByParamsD.
            sqlTable1 = new SqlTable("SELECT  sum(a.OrderAmt) as OrderAmt,0 as OrderChangePrice, SUM(a.ReceivalAmt) AS ReceivalAmt , SUM(a.SheetAmt) AS SheetAmt " + sqlMain, null, "Id");
            return ZalvoRa.Core.DbUtil.ConvertTable(Context.GetRecordReader(sqlTable1));
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public int UpdateFlag(string Id, string DeliveryOper, string OperId1, DateTime OperDate1, string OperId2, DateTime OperDate2, string Status, double SheetAmt, string Payee)
        {
            // Dates are written with DateTime.ToString() and SheetAmt with double.ToString(), both
            // in the current culture's format. The Status<>'3' guard leaves notes already in
            // status '3' untouched, so a call for such a note changes no row.
            string sql = "update DeliveryNote set DeliveryOper=" + Quote(DeliveryOper) + ",OperId1=" + Quote(OperId1) + ",OperDate1=" + Quote(OperDate1.ToString()) + "," +
                "OperId2=" + Quote(OperId2) + ",OperDate2=" + Quote(OperDate2.ToString()) + ",Status=" + Quote(Status) +
                ",SheetAmt=" + SheetAmt.ToString() + " ,Payee=" + Quote(Payee) + " where Id=" + SqlUtil.GetSQLValue(Id) + " and Status<>'3'";
            return Context.Execute(sql, null);
        }

        /// <summary>
        /// Writes the delivery, payee, DC branch, operator, status and express fields of an
        /// existing note by Id. OperDate2 and the amount columns are not written.
        /// </summary>
        public int Update(DeliveryNote entity)
        {
            //屏蔽掉更新机构 机构一旦修改，以后单据都会到这个机构走了~

            string OperDate1 = entity.OperDate1.ToString();
            // An unset OperDate1 (DateTime.MinValue, year 0001) is stored as SQL NULL. Any other
            // value is quoted as its current-culture string.
            OperDate1 = OperDate1.Contains("0001") ? "NULL" : "'" + entity.OperDate1.ToString() + "'";
            // Status is spliced without quotes, so the string form of entity.Status must already
            // be a valid SQL value, such as a number.
            string sql = "update DeliveryNote set DeliveryOper = " + Quote(entity.DeliveryOper) + ",OperId1 = " + Quote(entity.OperId1) + ",OperDate1 = " + OperDate1 + ",Payee = " + Quote(entity.Payee)
        + ",DCBranchId = " + Quote(entity.DCBranchId) + ", OperId2 = " + Quote(entity.OperId2) + ",Status = " + entity.Status
        + ",ExpressCompanyId = " + Quote(entity.ExpressCompanyId) + ",ExpressSheetId =" + Quote(entity.ExpressSheetId) + " where Id=" + Quote(entity.Id);
            return Context.Execute(sql);
        }

        public string getUpdate( string Consignee, string ConMobile, string ConAddr,string SendDate, string Id,string Memo)
        {
            // Rewrites the memo, consignee, mobile, address and send date of the RetailCustomer
            // row whose SheetId is the given voucher id. The statement runs through GetScalar, and
            // the method returns that scalar as a string via BaseUtil.VarToStr rather than a row
            // count.
            string sql = @" update retailCustomer set  ConMemo=" + Quote(Memo) + " ,Consignee= " + Quote(Consignee) + ",ConMobile=" + Quote(ConMobile) + ",ConAddr=" + Quote(ConAddr) + ",SendDate=" + Quote(SendDate) + "  where SheetId=" + Quote(Id) + " ";
           return BaseUtil.VarToStr(Context.GetScalar(sql));
        }




        /// <summary>
        /// Returns true once the local order row changes, even if the remote call then fails,
        /// because GetUrl swallows its own errors. Returns false when no row matched or the
        /// database call threw.
        /// </summary>
        public bool updateO2OStatus(string O2OId, string status, string PayFlag, string ServerIp, string Port)
        {
            bool rtn = false;
            //修改订单状态
            try
            {
                string upSql = "update kmmicro_t_order_master set status=" + Quote(status) + " where Sheet_No=" + Quote(O2OId);

                if (Context.Execute(upSql) > 0)
                {
                    // With O2OId A1, status 3 and PayFlag 1, the segment is
                    // "SheetNo,A1|status,3|payflag,1 ", including the trailing space. It becomes
                    // the last path part of the URL, and the values are inserted as they are,
                    // without URL encoding.
                    string paramstr = string.Format(@"SheetNo,{0}|status,{1}|payflag,{2} ", O2OId, status, PayFlag);
                    string aa = String.Format("http://{0}:{1}/microservices/UdateOrderToPF/{2}", ServerIp, Port, paramstr);
                    // The response body is not examined. Reaching this line is all that sets the
                    // result.
                    string returnXml = GetUrl(aa);
                    rtn = true;
                }

            }
            catch
            {
                rtn = false;
            }

            return rtn;
        }


        /// <summary>
        /// Sends a GET request and returns the body decoded as UTF-8 when the status is 200 OK. Any
        /// other status, or any exception, gives an empty string; this includes the WebException
        /// that GetResponse raises for error codes.
        /// </summary>
        private static string GetUrl(string url)
        {
            string result = string.Empty;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        byte[] buffer;
                        using (Stream stream = response.GetResponseStream())
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // The whole response is copied into memory before decoding, so a
                            // multi-byte character split across reads still decodes intact.
                            stream.CopyTo(ms);
                            buffer = ms.ToArray();
                        }
                        result = Encoding.UTF8.GetString(buffer);
                    }
                }
            }
            catch (Exception)
            {

            }
            return result;
        }

        /// <summary>
        /// Doubles each single quote and wraps the value in quotes. A null value becomes ''.
        /// </summary>
        private static string Quote(object value)
        {
            return "'" + Convert.ToString(value).Replace("'", "''") + "'";
        }

        private static bool IsColumnName(string name)
        {
            // Accepts only letters, digits and underscores, so "OperId" passes while "a.OperId" or
            // "Id desc" fails. char.IsLetterOrDigit also accepts non-Latin letters.
            return !string.IsNullOrEmpty(name) && name.All(c => char.IsLetterOrDigit(c) || c == '_');
        }
    }
}
