/*
 * Reads and writes retail sales sheets and cashier reconciliation data in SQL Server through the
 * inherited Context, and hands back open IDataReaders, scalars or strings. The sales queries list
 * sheets and their lines, net each line's quantity against sheets whose VoucherId points back to
 * it, and summarise one VIP's purchases. The reconciliation queries merge cashier day sums,
 * hand-in rows, take-out orders, non-business flows and coupon sales into one income table, and
 * list pay ways. PayAndCheckAccountFlow rows are keyed by branch, operator, day, pay way and coin.
 * AddPayAndCheckAccountFlow accumulates them and SavePayAndCheckAccountFlow settles them; a day
 * holding SaveFlag '1' blocks further adds, and CheckAccountFlag '1' blocks further saves. Most
 * values are bound as parameters built by CreateParameter.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Collections.Generic;
using System.Linq;


namespace PelmeRa.Dal
{
    /// <summary>
    /// 销售单明细账  数据访问。
    /// </summary>
    public class RetailEntryDao : BaseDao
    {
        /// <summary>
        /// 创建查询参数，空值按空字符串处理
        /// </summary>
        private static SqlParameter CreateParameter(string name, object value)
        {
            // A null value becomes an empty string rather than DBNull, so a missing argument
            // filters as '' and matches only rows that store an empty value. A non-null value
            // keeps its own type, so a decimal amount is still sent as a number.
            return new SqlParameter(name, value ?? string.Empty);
        }

        /// <summary>
        /// 创建收付款对账流水的公共查询参数
        /// </summary>
        private static List<SqlParameter> CreateFlowParameters(string branchId, string operId, string date, string payWay, string coinId)
        {
            // Builds the five parameters that the PayAndCheckAccountFlow lookups share, and
            // callers append their own extras to the returned list. A fresh list is built for each
            // query because an ADO.NET SqlParameter can belong to only one command's collection at
            // a time. Queries that never mention @PayWay or @CoinId still receive them, which SQL
            // Server accepts.
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(CreateParameter("@BranchId", branchId));
            parameters.Add(CreateParameter("@OperId", operId));
            parameters.Add(CreateParameter("@Date", date));
            parameters.Add(CreateParameter("@PayWay", payWay));
            parameters.Add(CreateParameter("@CoinId", coinId));
            return parameters;
        }

        /// <summary>
        /// 根据单据及货号获取销售退货数量
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public double GetReturnNumD(string SheetId,string ItemId)
        {
            string query = " select isnull(sum(ActualQty) ,0) "+
                                            "from Retail, RetailEntry "+
                                           "where Retail.Id = RetailEntry.SheetId "+
                                             "and Retail.VoucherId = @SheetId "+
                                             "and RetailEntry.ItemId = @ItemId ";
            return Convert.ToDouble(this.Context.GetScalar(query, new SqlParameter[] { CreateParameter("@SheetId", SheetId), CreateParameter("@ItemId", ItemId) }));
        }


        /// <summary>
        /// 获取会员信息	
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public IDataReader GetVipPriceWidthoutVip(string branchId,string itemId)
        {
            // Item-level prices come back as VipPrice1, vipPrice2 to vipPrice5 and retailPrice1;
            // branch-level prices come back as VipPrice and retailPrice. The first OR term alone
            // already matches the item, so @BranchId does not narrow the rows. The reader yields
            // one row for each ItemBranch row of the item, whatever its branch, or a single row
            // with null branch columns when the item has none.
            string strSql = "select item.vipPrice as VipPrice1,item.vipPrice2,item.vipPrice3,item.vipPrice4,item.vipPrice5,ItemBranch.VipPrice as VipPrice,ItemBranch.retailPrice,item.retailPrice as retailPrice1 from Item left join ItemBranch on item.Id=ItemBranch.ItemId\r\nwhere Item.Id=@ItemId or (ItemBranch.BranchId=@BranchId and Item.Id=@ItemId)";
                                    
            return this.Context.GetRecordReader(strSql, new SqlParameter[] { CreateParameter("@ItemId", itemId), CreateParameter("@BranchId", branchId) });
        }

        /// <summary>
        /// 查询商品消费数据
        /// </summary>

        public IDataReader GetVipConData(string VipId, string DateFlag, int type)
        {
            // DateFlag sets how far back from the server's current time purchases count: "0" means
            // 30 days, "1" three months, "2" six months and "3" one year. Any other value, null
            // included, leaves only "1=1 ", so the whole purchase history is summarised.
            string sqlDateFlag = "1=1 ";
            switch (DateFlag)
            {
                case "0":
                    sqlDateFlag += " and Retail.BusinessDate>= DATEADD(DAY,-30,GETDATE())";
                    break;
                case "1":
                    sqlDateFlag += " and Retail.BusinessDate>= DATEADD(MONTH,-3,GETDATE())";
                    break;
                case "2":
                    sqlDateFlag += " and Retail.BusinessDate>= DATEADD(MONTH,-6,GETDATE())";
                    break;
                case "3":
                    sqlDateFlag += " and Retail.BusinessDate>= DATEADD(YEAR,-1,GETDATE())";
                    break;
                default:
                    break;
            }

            // PP holds the service item ids, so PP.Id is non-null only for items on that list. A
            // type of 1 keeps the items outside the list, and every other type keeps only the
            // listed items.
            string sqlType = " AND PP.Id IS NOT NULL ";
            if (type == 1)
            {
                sqlType = "  AND PP.Id IS NULL ";
            }
            // Reads the service item list from the SysSetting row 'Retail_Service_ItemIds' into a
            // VARCHAR(200) variable, so at most its first 200 characters reach the split below.
            // Assigning a variable in a SELECT returns no result set, so the reader's first result
            // is the item list.
            string query = @"DECLARE @ServiceItemIds VARCHAR(200)
                            SELECT  @ServiceItemIds = Value
                            FROM    dbo.SysSetting
                            WHERE   id = 'Retail_Service_ItemIds'";
            // Groups by item, picture, name and actual price, so one item sold at two prices gives
            // two rows. Example: 3 units at 10 and 1 unit at 12 come back as separate rows with
            // ActualQty 3 and 1, each with its own latest OperDate as MOperDate.
            query += @" SELECT  * FROM  (  SELECT TOP 100 PERCENT
                                    CASE ItemPic.ItemId
                                      WHEN NULL THEN ''
                                      ELSE '../Base/ShowPicture.aspx?ItemNo=' + RTRIM(ItemPic.ItemId)
                                    END AS ItemPic ,
                                    RTRIM(Item.Id) AS Id ,
                                    RTRIM(Item.Name) AS Name ,
                                    RetailEntry.ActualPrice ,
                                    MAX(Retail.OperDate) AS MOperDate ,
                                    SUM(RetailEntry.ActualQty) AS ActualQty ,
                                    SUM(RetailEntry.SubAmt) AS SubAmt
                            FROM    Retail
                                    LEFT JOIN RetailEntry ON Retail.Id = RetailEntry.SheetId
                                    LEFT JOIN Item ON Item.Id = RetailEntry.ItemId
                                    LEFT JOIN dbo.ItemPic ON ItemPic.ItemId = dbo.Item.Id
                                    LEFT JOIN dbo.Sys_Fn_Get_TableFromStringSplit(@ServiceItemIds, ';') AS PP ON pp.Id = dbo.Item.Id
                            WHERE   1 = 1 ";
            query += sqlType;
            // Every sheet that carries the VipId counts, whatever its SellWay, so the quantities
            // and amounts of all sheet kinds are added together in each group.
            query += "  AND Retail.VipId=@VipId and " + sqlDateFlag;
            query += " GROUP BY Item.Id ,ItemPic.ItemId ,Item.Name , RetailEntry.ActualPrice   ";
            // Rows come back with the most recently bought item first, ordered by MOperDate.
            query += " ) AS Service1 ORDER BY MOperDate DESC";
            return this.Context.GetRecordReader(query, new SqlParameter[] { CreateParameter("@VipId", VipId) });
        }

        /// <summary>
        /// 获取销售小票列表 
        /// </summary>
        /// <param name="SheetId">小票号</param>
        /// <param name="OperId">营业员</param>
        /// <param name="SellWay">销售方式</param>
        /// <param name="BeginDate">营业日期</param>
        /// <param name="EndDate">结束日期</param>
        /// <param name="BranchId">门店Id</param>
        /// <returns></returns>
        public IDataReader GetSheetTable(string SheetId, string OperId, string SellWay, string BeginDate, string EndDate,string BranchId)
        {
            // Retail is joined to the 'Sellway' entries of DictTable and to Operator as inner
            // joins. A sheet whose SellWay has no dictionary entry, or whose OperId has no
            // Operator row, is therefore left out. BranchId is always applied, and an empty or
            // null value matches only rows with an empty BranchId.
            List<SqlParameter> parameters = new List<SqlParameter>();
            string query = " select Retail.Id as Id,                                  "+
                                     "Retail.VipId as VipId,         "+
                                     "Retail.Amount as Amount,       "+
                                     "Retail.SellWay as SellWay,     "+
                                     "Sellway.OptionName as SellWayName,"+
                                     "Retail.OperId as OperId,               "+
                                     "Operator.Name as OperName,"+
                                     "Retail.OperDate as OperDate         "+
                                "from Retail,"+
                                     "(select * from DictTable where DictType='Sellway') as Sellway," +
                                     "Operator "+
                               "where 1=1 "+
                                 "and Retail.Sellway =Sellway.OptionId " +
                                 "and Retail.BranchId =@BranchId and Retail.OperId = Operator.Id";
            parameters.Add(CreateParameter("@BranchId", BranchId));

            // SheetId, OperId, SellWay, BeginDate and EndDate are trimmed unconditionally, so none
            // of them may be null; pass "" to skip a filter. The three text filters are substring
            // matches: for example, SheetId "0012" finds every sheet id that contains 0012.
            if (!string.IsNullOrEmpty(SheetId.Trim()))
            {
                query += " and Retail.Id like '%' + @SheetId + '%' ";
                parameters.Add(CreateParameter("@SheetId", SheetId.Trim()));
            }

            if (!string.IsNullOrEmpty(OperId.Trim()))
            {
                // OperId is matched against the operator code using the trimmed text, and against
                // the operator's name using the text exactly as given. So "01" finds operators
                // whose code or name contains 01.
                query += " and (Retail.OperId like '%' + @OperIdTrim + '%'  or Operator.Name like '%' + @OperId + '%') ";
                parameters.Add(CreateParameter("@OperIdTrim", OperId.Trim()));
                parameters.Add(CreateParameter("@OperId", OperId));
            }

            if (!string.IsNullOrEmpty(SellWay.Trim()))
            {
                query += " and Retail.SellWay like '%' + @SellWay + '%' ";
                parameters.Add(CreateParameter("@SellWay", SellWay.Trim()));
            }

            query += " and Retail.BusinessDate between @BeginDate and @EndDate  ";
            // An empty BeginDate falls back to a fixed early start date; any other value is passed
            // untrimmed. Both bounds are strings, and SQL Server converts them when comparing them
            // with BusinessDate.
            parameters.Add(CreateParameter("@BeginDate", BeginDate.Trim() == "" ? " 2000-1-1 " : BeginDate));
            // The end bound always gets " 23:59:00 " appended, so a date-only EndDate D covers day
            // D up to 23:59:00. An empty EndDate uses tomorrow's date, rendered by
            // ToShortDateString in the current culture, so today's sheets and tomorrow's up to
            // 23:59:00 are included.
            parameters.Add(CreateParameter("@EndDate", (EndDate.Trim() == "" ? DateTime.Today.AddDays(1).ToShortDateString() : EndDate) + " 23:59:00 "));

            query += " order by (Retail.OperDate) desc   ";

            return this.Context.GetRecordReader(query, parameters.ToArray());
        }

        /// <summary>
        /// 根据小票号查询商品明细
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public IDataReader SearchItemBySheet(string SheetId)
        {
            // Returns the lines of one sheet with the quantity still open: each line's ActualQty
            // minus the absolute total of that item on sheets whose VoucherId is this sheet, the
            // same sum GetReturnNumD computes. The same expression in WHERE keeps only lines with
            // something left. Example: 5 sold with linked sheets holding -2 shows 3, while linked
            // sheets holding -5 leave 0 and the line is dropped. Because of ABS, linked quantities
            // deduct the same way whether stored as positive or negative.
            string query = " select a.FlowId as FlowId," +
                                   "a.ItemId as ItemId," +
                                   "b.Name as ItemName," +
                                   "b.Barcode as Barcode," +
                                   "c.Name as UnitName," +
                                   "a.ActualQty-ABS(isnull((select sum(ActualQty) from Retail,retailentry  where Retail.Id=retailentry.SheetId and "+
                                   "Retail.VoucherId=a.SheetId and retailentry.ItemId=a.ItemId ),0)) as ActualQty," +
                                   "a.OriginalPrice as OriginalPrice," +
                                   "a.ActualPrice as ActualPrice,"+
                                   "d.Name as AssistantName," +
	                               "a.PromotionSheet  " +
                              "from RetailEntry a " +
                              "left join Item b on b.Id = a.ItemId  "+
                              "left join Unit c on c.Id = b.UnitId " +
                              "left join Operator d on d.Id = a.AssistantId        "+
	                        "where SheetId=@SheetId " +
                                    "and a.ActualQty-ABS(isnull((select sum(ActualQty) from Retail,retailentry  where Retail.Id=retailentry.SheetId and "+
                                    "Retail.VoucherId=a.SheetId and retailentry.ItemId=a.ItemId ),0)) > 0 ";

            return this.Context.GetRecordReader(query, new SqlParameter[] { CreateParameter("@SheetId", SheetId) });
        }

        /// <summary>
        /// 收支对帐
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="OperId"></param>
        /// <param name="DateFrom"></param>
        /// <param name="DateTo"></param>
        /// <param name="PayWay"></param>
        /// <returns></returns>
        public IDataReader GetAllIncomeBanlanceTable(string BranchId,string OperId,string DateFrom,string DateTo,string PayWay,string UserID)
        {
            // One parameter list serves both the filters pushed into the union sets and the
            // matching outer filters on t. @BranchId and @OperId are therefore added once and
            // referenced in both places.
            List<SqlParameter> parameters = new List<SqlParameter>();
            // sqlWhere is spliced in at every {0} below: in the four CashierDaysum sets, where a
            // is CashierDaysum, and in the take-out set, where a is Retail. The hand-in,
            // non-business and coupon sets get no inner filter. The inner branch filter compares
            // the raw BranchId, before rows of a Property '9' branch are moved to its ParentId.
            string sqlWhere = string.Empty;
            if(!string.IsNullOrEmpty(BranchId))
            {
                sqlWhere += " and a.BranchId = @BranchId ";
                parameters.Add(CreateParameter("@BranchId", BranchId));
            }
            
            if(!string.IsNullOrEmpty(OperId))
            {
                sqlWhere += " and a.OperId =@OperId ";
                parameters.Add(CreateParameter("@OperId", OperId));
            }

            if (!string.IsNullOrEmpty(DateFrom))
            {
                // The day-truncated OperDate (style 120 cut to 10 characters gives yyyy-mm-dd) is
                // compared with DateFrom, written into the SQL text as yyyy-MM-dd HH:mm:ss. A
                // DateFrom carrying a time after midnight therefore excludes its own day.
                // Convert.ToDateTime throws FormatException on text it cannot parse.
                sqlWhere += " and convert(datetime,CONVERT(CHAR(10), a.OperDate, 120)) >='" + Convert.ToDateTime(DateFrom).ToString("yyyy-MM-dd HH:mm:ss") + "' "; 
            }

            if (!string.IsNullOrEmpty(DateTo))
            {
                // DateTo works the same way: the day-truncated OperDate must not exceed it, so any
                // DateTo on day D, with or without a time, includes all of D.
                sqlWhere += " and convert(datetime,CONVERT(CHAR(10), a.OperDate, 120)) <='" + Convert.ToDateTime(DateTo).ToString("yyyy-MM-dd HH:mm:ss") + "' "; 
            }

            // The derived table t stacks one row set per source, all with the same columns.
            // CashierDaysum flag 1/5 feeds SalePayAmt. PayAndCheckAccountFlow hand-ins feed
            // PayAmt, CardCount, FactAmt and FactCardCount. Flag 2/6/7 and flag 3 feed czAmt, and
            // flag 4 feeds a negative czAmt. EvtatixRetail orders with payType 2 and CouponRetail
            // payments feed SalePayAmt, and NonBusinessFlow feeds NonBusinessAmt. The first two
            // sets are joined with UNION, which drops fully identical rows; the rest use UNION
            // ALL. In the CashierDaysum sets, PayWay 'W' is reported as 'A' and a Property '9'
            // branch's rows go to its ParentId.
            string query = string.Format(@"  SELECT t.BranchId as BranchId,
                                    b.Name as BranchName,
                                    t.OperId as OperId,
                                    c.Name as OperName,
                                    convert(char(10), OperDate, 120) OperDate,
                                    t.PayWayId as PayWayId, 
                                    case when Isnull(x.wmName,'')!='' then x.wmName+'支付'
                                    else d.Name end as PayWay,
                                    t.CoinId as CoinId, 
                                    e.Name as CoinName,
                                    SUM(SalePayAmt) AS SalePayAmt,
                                    SUM(CardCount) as CardCount,
                                    SUM(czAmt) as czAmt,
                                    SUM(PayAmt) AS PayAmt ,
                                    SUM(NonBusinessAmt) as NonBusinessAmt,
                                    SUM(FactAmt) as FactAmt,
                                    SUM(FactCardCount) as FactCardCount,
                                    isnull(min(t.BeginDutyTime),'1900-01-01')as BeginDutyTime,
                                    isnull(max(t.EndDutyTime),'1900-01-01') as EndDutyTime
                              FROM (
                                     select (case when Property='9' then ParentId  else BranchId end ) as BranchId,
                                            OperId,
                                            OperDate, 
                                            case when PayWay='W' then 'A' else PayWay end as PayWayId ,
                                            CoinId,
                                            SUM(case when SellWay='D' and PayWay<>'W' then (-1)*PayAmt 
                                                     when PayWay='W' then 0 *PayAmt 
                                                     when PayWay='T' then 0 *PayAmt 
                                                     else PayAmt end) as SalePayAmt,
                                            0 as CardCount,
                                            0 as czAmt,
                                            0 as PayAmt,
                                           0 as FactAmt,
                                            0 as NonBusinessAmt,
                                            0 as FactCardCount,
                                            min(a.BeginDutyTime) as BeginDutyTime,
                                            max(a.EndDutyTime) as EndDutyTime
                                       from CashierDaysum a,
                                            Branch  b
                                      where a.BranchId=b.Id 
                                        and (flag='1' or flag='5') and a.PayWay!='OP' {0}
                                   group by (case when Property='9' then ParentId  else BranchId end ),
                                            OperId,
                                            OperDate,
                                            PayWay,
                                            CoinId 
                                     union 
                                     select BranchId,
                                            PayOperId,
                                            convert(char(10), DutyTime, 120) as DutyTime,
                                            PayWay PayWayId ,
                                            CoinId,
                                            0 as SalePayAmt,
                                            SUM(CardCount) as CardCount,
                                            0 as czAmt,
                                            SUM(PayAmt) as PayAmt,
                                            SUM(FactAmt) as FactAmt,
                                             0 as NonBusinessAmt,
                                            SUM(FactCardCount) as FactCardCount,
                                            null as BeginDutyTime,--合并的时候，取这个时间
                                            null as EndDutyTime--合并的时候不取这个时间
                                       from PayAndCheckAccountFlow a
                                        where 1= 1  and a.PayWay!='OP'
                                   group by BranchId,
                                            PayOperId,
                                            DutyTime,
                                            PayWay,
                                            CoinId 
                                      UNION ALL
                                     SELECT    ( CASE WHEN Property = '9' THEN ParentId
                                                   ELSE BranchId
                                              END ) AS BranchId ,
                                            OperId ,
                                            OperDate ,
                                            CASE WHEN PayWay = 'W' THEN 'A'
                                                 ELSE PayWay
                                            END AS PayWayId ,
                                            CoinId ,
                                            0 AS SalePayAmt ,
                                            0 AS CardCount ,
                                            SUM(CASE WHEN  SellWay='D' THEN 0 ELSE PayAmt END)-SUM(CASE  WHEN SellWay='D'  THEN PayAmt ELSE 0 END)  AS czAmt ,
                                            0 AS PayAmt ,
                                            0 AS FactAmt ,
                                             0 as NonBusinessAmt,
                                            0 AS FactCardCount,
                                            min(a.BeginDutyTime) as BeginDutyTime,
                                            max(a.EndDutyTime) as EndDutyTime
                                  FROM      CashierDaysum a ,
                                            Branch b
                                  WHERE     a.BranchId = b.Id
                                            AND ( flag = '2' or flag = '6' or flag = '7'
                                                 )  and a.PayWay!='OP' {0}
                                           
                                  GROUP BY  ( CASE WHEN Property = '9' THEN ParentId
                                                   ELSE BranchId
                                              END ) ,
                                            OperId ,
                                            OperDate ,
                                            PayWay ,
                                            CoinId
                                 UNION ALL ----添加押金的付款方式 (包括开卡和退卡的押金记录都会在flag=3里面)
                                     SELECT    ( CASE WHEN Property = '9' THEN ParentId
                                                   ELSE BranchId
                                              END ) AS BranchId ,
                                            OperId ,
                                            OperDate ,
                                            CASE WHEN PayWay = 'W' THEN 'A'
                                                 ELSE PayWay
                                            END AS PayWayId ,
                                            CoinId ,
                                            0 AS SalePayAmt ,
                                            '0' AS CardCount ,
                                            --SUM(PayAmt) AS czAmt ,
                                            --总收对账扣减找零
                                            SUM(CASE WHEN  SellWay='D' THEN 0 ELSE PayAmt END)-SUM(CASE  WHEN SellWay='D'  THEN PayAmt ELSE 0 END)  AS czAmt ,
                                            0 AS PayAmt ,
                                            0 AS FactAmt ,
                                             0 AS NonBusinessAmt,
                                            0 AS FactCardCount,
                                            min(a.BeginDutyTime) as BeginDutyTime,
                                            max(a.EndDutyTime) as EndDutyTime
                                  FROM      CashierDaysum a ,
                                            Branch b
                                  WHERE     a.BranchId = b.Id
                                            AND ( flag = '3'
                                                 )  and a.PayWay!='OP' {0}
                                           
                                  GROUP BY  ( CASE WHEN Property = '9' THEN ParentId
                                                   ELSE BranchId
                                              END ) ,
                                            OperId ,
                                            OperDate ,
                                            PayWay ,
                                            CoinId
                                UNION ALL --添加退卡金额的记录
                                  SELECT    ( CASE WHEN Property = '9' THEN ParentId
                                                   ELSE BranchId
                                              END ) AS BranchId ,
                                            OperId ,
                                            OperDate ,
                                            CASE WHEN PayWay = 'W' THEN 'A'
                                                 ELSE PayWay
                                            END AS PayWayId ,
                                            CoinId ,
                                            0 AS SalePayAmt ,
                                             0 AS CardCount ,
                                            -SUM(PayAmt) AS czAmt ,
                                             0 AS PayAmt ,
                                             0 AS FactAmt ,
                                             0 AS NonBusinessAmt,
                                             0 AS FactCardCount,
                                            min(a.BeginDutyTime) as BeginDutyTime,
                                            max(a.EndDutyTime) as EndDutyTime
                                  FROM      CashierDaysum a ,
                                            Branch b
                                  WHERE     a.BranchId = b.Id
                                            AND ( flag = '4'
                                                 )  and a.PayWay!='OP' {0}
                                           
                                  GROUP BY  ( CASE WHEN Property = '9' THEN ParentId
                                                   ELSE BranchId
                                              END ) ,
                                            OperId ,
                                            OperDate ,
                                            PayWay ,
                                            CoinId
                                UNION ALL --外卖
                                   select a.BranchId,a.OperId,CONVERT(CHAR(10), a.DutyTime, 120) OperDate,
                                    wmCode PayWayId,
                                    'RMB' CoinId,sum(shopReceiptAmount-isnull(EvtatixReturnAmt,0)) SalePayAmt,
                                            0 as CardCount,
                                            0 as czAmt,
                                            0 as PayAmt,
                                            0 as FactAmt,
                                            0 AS NonBusinessAmt,
                                            0 as FactCardCount,
                                            min(a.OperDate) as BeginDutyTime,
                                            max(a.OperDate) as EndDutyTime
                                     FROM EvtatixRetail 
                                    left join Retail a on EvtatixRetail.id=a.UniquenessStr
                                    left join Retail R2 on R2.VoucherId=a.Id
                                    WHERE 1=1 and  (R2.SellWay is null or R2.SellWay!='F') and EvtatixRetail.payType = 2 {0}
                                    group by a.DutyTime,a.BranchId,a.OperId,wmCode,wmName
                                  UNION ALL --非营业收支                                   
                                  select BranchId,
                                            OperId,
                                            convert(char(10), DutyTime, 120) as PayOperDate,
                                            PayWay,
                                            CoinId,
                                            0 as SalePayAmt,
                                            0 as CardCount,
                                            0 as czAmt,
                                            0 as PayAmt,
                                            0 as FactAmt,
                                            SUM(case  IOFlag when 1 then Amount else -Amount end) as NonBusinessAmt,
                                            0 as FactCardCount,
                                            null as BeginDutyTime,
                                            null as EndDutyTime
                                       from NonBusinessFlow 
                                      where 1= 1  
                                   group by BranchId,
                                            OperId,
                                            DutyTime,
                                            PayWay,
                                            CoinId 

                                    union all --券包销售
                                    select  a.BranchId,
                                            a.OperId,
                                            CONVERT(CHAR(10), a.DutyTime, 120) PayOperDate,
                                            b.PayWay,
                                            b.CoinId,
                                            SUM(case when b.SellWay='D' and b.PayWay<>'W' then (-1)*b.PayAmt 
                                                     when b.PayWay='W' then 0 *b.PayAmt 
                                                     when b.PayWay='T' then 0 *b.PayAmt 
                                                     else b.PayAmt end) SalePayAmt,
                                            '0' as CardCount,
                                            '0' as czAmt,
                                            '0' as PayAmt,
                                            '0' as FactAmt,
                                            '0' as NonBusinessAmt,
                                            '0' as FactCardCount,
                                            min(a.OperDate) as BeginDutyTime,
                                            max(a.OperDate) as EndDutyTime 
                                     from CouponRetail a 
                                              left join CouponRetailPay b on a.Id=b.SheetId
                                             group by a.DutyTime,a.BranchId,a.OperId,b.PayWay,b.CoinId 
                                 ) as t 
                         left join Branch b on b.Id=t.BranchId
                         left join Operator c on c.Id=t.OperId
                         left join Payment d on d.Id=t.PayWayId
                         left join (select distinct wmCode,wmName from EvtatixRetail) x on x.wmCode=t.PayWayId
                         left join Currency e on e.Id=t.CoinId
                             where t.BranchId in (select * from dbo.Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(UserID) + "))", sqlWhere);
            // Only branches returned by dbo.Sys_Fn_Select_OperatorBranch for UserID survive, and
            // rows with PayWayId 'X' or 'T' are dropped. The PayWay column shows wmName followed
            // by '支付' when PayWayId is a take-out wmCode, and the Payment name otherwise.
            query += " and t.PayWayId !='X' and t.PayWayId !='T'  ";
            // Repeats the branch and operator filters on t's columns, so they also apply to the
            // hand-in, non-business and coupon sets, which had no {0} filter.
            if (!string.IsNullOrEmpty(BranchId))
            {
                query = query + " and t.BranchId = @BranchId ";
            }

            if (!string.IsNullOrEmpty(OperId))
            {
                query = query + " and t.OperId =@OperId ";
            }

            if (!string.IsNullOrEmpty(DateFrom))
            {
                // On t, the day string is converted back to a datetime at midnight and compared
                // with the same literal bounds that the inner filter uses.
                query = query + " and convert(datetime,t.OperDate) >='" + Convert.ToDateTime(DateFrom).ToString("yyyy-MM-dd HH:mm:ss") + "' "; 
            }

            if (!string.IsNullOrEmpty(DateTo))
            {
                query = query + " and convert(datetime,t.OperDate) <='" + Convert.ToDateTime(DateTo).ToString("yyyy-MM-dd HH:mm:ss") + "' ";
            }

            // A PayWay longer than two characters after trimming is also treated as a currency. It
            // matches cash rows (PayWayId 'A') in that coin as well as rows with that pay way id,
            // so "RMB" finds cash taken in RMB. Shorter values match PayWayId only. The parameter
            // carries the untrimmed text.
            if (!string.IsNullOrEmpty(PayWay))
            {
                if (PayWay.Trim().Length > 2)
                {
                    query = query + " and ((t.PayWayId ='A' and t.CoinId=@PayWay) or t.PayWayId =@PayWay)";
                }
                else
                {
                    query = query + " and t.PayWayId =@PayWay ";
                }
                parameters.Add(CreateParameter("@PayWay", PayWay));
            }

            // Groups by every non-aggregated output, display names included, so each branch,
            // operator, day, pay way and coin gives one row. BeginDutyTime and EndDutyTime take
            // the earliest and latest times, or a fixed early date when all of them are null, as
            // they are for hand-in and non-business rows.
            query += "  GROUP BY t.BranchId,b.Name,t.OperId,c.Name,OperDate,t.PayWayId,d.Name,t.CoinId ,e.Name,x.wmName ";

            // Works out each row's HandInFlag. Payment ids beginning with 'X' or 'T' take it from
            // the Payment rows found by name, PayWayIds longer than two characters take it from
            // Payment 'OP', and all others take it from their own Payment row; a missing flag
            // counts as '0'. Only rows whose flag ends up '1' are returned, ordered by branch and
            // operator. A PayWayId of two characters or fewer with no Payment row is never
            // returned.
            string query1 = "select * from (" +
                                    "select  ( " +
                                                    "case  when substring(t1.id,1,1) = 'X' then isnull(t2.HandInFlag,'0') " +
                                                          "when substring(t1.id,1,1) = 'T' then isnull(t3.HandInFlag,'0') " +
                                                          "when len(PayWayId)>2 then isnull(t5.HandInFlag,'0') " +
                                                    "ELSE isnull(t1.HandInFlag,'0') END ) as HandInFlag," +
                                    "tt.* from (" + query + " ) tt " +
                          "left join  Payment t1 on tt.PayWayId=t1.Id " +
                          "left join (SELECT top 1 * FROM Payment WHERE name='享钱支付' ) t2 on 1=1 " +
                          "left join (SELECT top 1 * FROM Payment WHERE name='团购券'  ) t3 on 1=1 " +
                          "left join (SELECT top 1 * FROM Payment WHERE Id='OP'  ) t5 on 1=1 " +
                          "where t1.HandInFlag='1' or t5.HandInFlag='1' ) t4 where t4.HandInFlag='1' order by t4.BranchId,t4.OperId asc  ";
            return Context.GetRecordReader(query1, parameters.ToArray());
        }

        /// <summary>
        /// Lists the pay ways and currencies that do not appear for one branch, operator and day.
        /// It gathers the pay way and coin pairs from CashierDaysum, PayAndCheckAccountFlow and VIP
        /// recharges for that key, plus any ids in PassList. It then removes each of them from the
        /// combined Payment and Currency list.
        /// </summary>
        public IDataReader GetPayWayForCoin(string BranchId, string OperId, string Date,string PassList)
        {
            string sqlWhere="";
            List<SqlParameter> parameters = new List<SqlParameter>();
            
            // CashierDaysum OperDate is compared with @Date exactly as stored, while the other two
            // sources are compared as yyyy-mm-dd strings, so Date is expected in that form. Rows
            // of a Property '9' branch are reported under its ParentId.
            string query = " select BranchId,OperId,OperDate, PayWay,CoinId from ("+
                                           "select (case when Property='9' then ParentId  else BranchId end ) as BranchId,OperId,OperDate, PayWay,CoinId "+
                                            "from CashierDaysum ,Branch where CashierDaysum.BranchId=Branch.Id "+
                                           "group by (case when Property='9' then ParentId  else BranchId end ),OperId,OperDate,PayWay,CoinId "+
                                           "union "+
                                           "select BranchId,PayOperId as OperId,convert(char(10), PayOperDate, 120) as OperDate, PayWay,CoinId"+
                                            " from PayAndCheckAccountFlow"+
                                           " group by BranchId,PayOperId,convert(char(10), PayOperDate, 120),PayWay,CoinId "+
                                           "union "+
	                                       "select BranchId,OperId,convert(char(10), OperDate, 120) as OperDate,PayWay,CoinId"+
	                                        " from VipRecharge,VipRechargeEntry where VipRecharge.Id=VipRechargeEntry.SheetId"+   
                                           "  group by BranchId,OperId,convert(char(10), OperDate, 120),PayWay,CoinId "+
                                           " ) as t "+
                                           " where t.BranchId=@BranchId and t.OperId=@OperId and t.OperDate=@Date "+ 	                                    
                                        "group by t.BranchId,t.OperId,t.OperDate,t.PayWay,t.CoinId ";

            DataTable dt = DbUtil.ConvertTable(this.Context.GetRecordReader(query, new SqlParameter[] { CreateParameter("@BranchId", BranchId), CreateParameter("@OperId", OperId), CreateParameter("@Date", Date) }));
            if (dt.Rows.Count != 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // A cash row (PayWay 'A') excludes its currency id, and any other row excludes
                    // its pay way id. Parameter names are @Id0, @Id1 and so on, taken from the
                    // list's count before each add, so every exclusion gets its own name and
                    // repeated ids do no harm. Example: rows A/RMB and W exclude RMB as @Id0 and W
                    // as @Id1.
                    if (dt.Rows[i]["PayWay"].ToString().Trim() == "A")
                    {
                        sqlWhere = sqlWhere + string.Format(" and Id <> @Id{0} ", parameters.Count);
                        parameters.Add(CreateParameter("@Id" + parameters.Count, dt.Rows[i]["CoinId"].ToString().Trim()));
                    }
                    else
                    {
                        sqlWhere = sqlWhere + string.Format(" and Id <> @Id{0} ", parameters.Count);
                        parameters.Add(CreateParameter("@Id" + parameters.Count, dt.Rows[i]["PayWay"].ToString().Trim()));
                    }

                }
            }

            if (!string.IsNullOrEmpty(PassList))
            {
                // PassList is split on ';' and the last piece is skipped, so the list is expected
                // to end with ';'. "C;D;" excludes C and D, while "C;D" excludes only C.
                string[] tmp = PassList.Split(';');

                for (int i = 0; i < tmp.Count() - 1; i++)
                {
                    sqlWhere = sqlWhere + string.Format(" and Id <> @Id{0} ", parameters.Count);
                    parameters.Add(CreateParameter("@Id" + parameters.Count, tmp[i].ToString().Trim()));
                }
            }

            // Payment and Currency ids share one Id column. Currency names get the '现金-' prefix,
            // and a currency with an empty Name comes back with a null Name. UNION removes
            // duplicate Id and Name pairs.
            string query1 ="select Id,Name from(select Id,Name from Payment union select Id,(case when LEN(Name)<>0 then '现金-'+Name  end) as Name from Currency) as t where 1=1 "+sqlWhere;

            return Context.GetRecordReader(query1, parameters.ToArray());
        }

       
        /// <summary>
        /// 获取付款方式
        /// </summary>
        /// <returns></returns>
        public IDataReader GetAllPayWay()
        {
            // Builds the same combined list as GetPayWayForCoin, plus each distinct take-out
            // wmCode named as wmName followed by '支付', minus a fixed set of ids. An id found in
            // two sources under different names appears twice.
            string query ="select Id,"+
                                  "Name "+
                             "from (select Id,"+
                                          "Name "+
                                     "from Payment "+
                                   "union "+
                                   "select Id,"+
                                          "(case when LEN(Name)<>0 then '现金-'+Name  end) as Name"+
                                     " from Currency"+
                                   " union"+
                                   " select distinct wmCode Id,wmName+'支付' Name from EvtatixRetail"+
                                  ") as t"+
                             " where t.Id not in ('X','1','G','I','J','K','O') ";

            return Context.GetRecordReader(query);
        }

        /// <summary>
        /// Sums hand-in PayAmt from PayAndCheckAccountFlow, and each null or empty argument drops
        /// its condition. PayWay and Coin are matched by Payment and Currency name, not by id. Once
        /// either filter is used, flow rows whose pay way or coin has no entry with that name are
        /// excluded. CurrentDate is compared with the yyyy-mm-dd form of PayOperDate.
        /// </summary>
        public IDataReader GetCPM(string BranchId, string OperId, string CurrentDate, string PayWay, string Coin)
        {
           List<SqlParameter> parameters = new List<SqlParameter>();
           string query="select Sum(PayAmt) as PayAmt "+
                             "from PayAndCheckAccountFlow a "+
                        "left join Payment d on d.Id=a.PayWay "+
	                    "left join Currency e on e.Id=a.CoinId "      +
                                   "where 1=1  ";
            if (!string.IsNullOrEmpty(BranchId))
            {
                query = query + " and BranchId = @BranchId ";
                parameters.Add(CreateParameter("@BranchId", BranchId));
            }

            if (!string.IsNullOrEmpty(OperId))
            {
                query = query + " and PayOperId =@OperId ";
                parameters.Add(CreateParameter("@OperId", OperId));
            }

            if (!string.IsNullOrEmpty(CurrentDate))
            {
                query = query + " and convert(char(10), PayOperDate, 120)=@CurrentDate ";
                parameters.Add(CreateParameter("@CurrentDate", CurrentDate));
            }

            if (!string.IsNullOrEmpty(PayWay))
            {
                query = query + " and d.Name=@PayWay ";
                parameters.Add(CreateParameter("@PayWay", PayWay));
            }

            if (!string.IsNullOrEmpty(Coin))
            {
                query = query + " and e.Name=@Coin ";
                parameters.Add(CreateParameter("@Coin", Coin));
            }

            // The grouping yields one row per branch, operator, day, pay way and coin. A call with
            // few filters can therefore return several rows, and it returns none when nothing
            // matches.
            query += " group by BranchId,PayOperId,convert(char(10), PayOperDate, 120),PayWay,CoinId ";

            return Context.GetRecordReader(query, parameters.ToArray());
        }

        /// <summary>
        /// Adds a hand-in amount and card count to the row for a branch, operator, PayOperDate day,
        /// pay way and coin, creating the row on first use. It returns false without writing when
        /// any row of that branch, operator and day has SaveFlag '1', whatever its pay way or coin,
        /// and true otherwise. Date must be in yyyy-MM-dd form to match the truncated PayOperDate.
        /// </summary>
        public bool AddPayAndCheckAccountFlow(string BranchId, string OperId, string Date, string PayWay, string CoinId, decimal HandInAmt,int CardNumber)
        {
            string sql = " select 1 from PayAndCheckAccountFlow " +
                                                   "where BranchId=@BranchId " +
                                                     "and PayOperId=@OperId and convert(char(10), PayOperDate, 120)=@Date and SaveFlag='1' ";
            if (DbUtil.ConvertTable(this.Context.GetRecordReader(sql, CreateFlowParameters(BranchId, OperId, Date, PayWay, CoinId).ToArray())).Rows.Count != 0)
            {
                return false;
            }
            string quer = " select * from PayAndCheckAccountFlow " +
                                                   "where BranchId=@BranchId " +
                                                     "and PayOperId=@OperId and convert(char(10), PayOperDate, 120)=@Date and PayWay=@PayWay and CoinId=@CoinId";
            // Looks up the row for the full five-part key; whether it exists decides between
            // inserting and accumulating.
            DataTable tb = DbUtil.ConvertTable(this.Context.GetRecordReader(quer, CreateFlowParameters(BranchId, OperId, Date, PayWay, CoinId).ToArray()));
            if (tb.Rows.Count == 0)
            {

                // A new row starts with zero fact amounts and CheckAccountFlag '0'. PayOperDate
                // takes Date, with the server's current time when Date is today.
                string query = " Insert into PayAndCheckAccountFlow(BranchId,PayOperId,PayOperDate,PayWay,CoinId,PayAmt,CardCount,FactAmt,FactCardCount,CheckAccountFlag) "+
                               " values(@BranchId,@OperId,case when @Date=convert(char(10), GetDate(), 120) then GetDate() else convert(datetime,@Date) end,@PayWay,@CoinId,@HandInAmt,@CardNumber,'0','0','0')";
                List<SqlParameter> insertParameters = CreateFlowParameters(BranchId, OperId, Date, PayWay, CoinId);
                insertParameters.Add(CreateParameter("@HandInAmt", HandInAmt));
                insertParameters.Add(CreateParameter("@CardNumber", CardNumber));
                this.Context.Execute(query, insertParameters.ToArray());
                return true;
            }
            else//付款方式及情况统计表（入款）调用,存在累加
            {
                // The stored PayAmt and CardCount are read as text, converted to numbers by
                // BaseUtil.VarToFloat, and added to the new values before being written back.
                // Example: a stored 150 with 2 cards, plus HandInAmt 50 and CardNumber 1, becomes
                // 200 and 3.
                double dPayAmt = BaseUtil.VarToFloat(tb.Rows[0]["PayAmt"].ToString());
                double dCardCount = BaseUtil.VarToFloat(tb.Rows[0]["CardCount"].ToString());
                string query = "Update PayAndCheckAccountFlow set PayAmt=@PayAmt,CardCount=@CardCount\r\n                                          where BranchId=@BranchId " +
                                                     "and PayOperId=@OperId and convert(char(10), PayOperDate, 120)=@Date and PayWay=@PayWay " +
                                                     "and CoinId=@CoinId ";
                List<SqlParameter> updateParameters = CreateFlowParameters(BranchId, OperId, Date, PayWay, CoinId);
                updateParameters.Add(CreateParameter("@PayAmt", dPayAmt + BaseUtil.VarToFloat(HandInAmt)));
                updateParameters.Add(CreateParameter("@CardCount", dCardCount + BaseUtil.VarToFloat(CardNumber)));
                this.Context.Execute(query, updateParameters.ToArray());
                return true;
            }

           
        }

        /// <summary>
        /// 保存交班
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="OperId"></param>
        /// <param name="Date"></param>
        /// <param name="PayWay"></param>
        /// <param name="CoinId"></param>
        /// <param name="DepositAmt"></param>押金
        /// <param name="FactAmt"></param>实收面额
        /// <param name="FactCardCount"></param>实收卡张数                                                                                            
        /// <param name="DiffAmt"></param>误差
        /// <param name="Memo"></param>备注
        /// <param name="CheckOperId"></param>确认人
        /// <param name="Flag"></param>保存(1)或提交(2)

        public bool SavePayAndCheckAccountFlow(string BranchId, string OperId, string Date, string PayWay, string CoinId,  decimal DepositAmt, decimal FactAmt,decimal FactCardCount, decimal DiffAmt, string Memo, string CheckOperId, string Flag,string DutyTime,decimal NonBusinessAmt)
        {
            // Finds the row by the day of DutyTime, not PayOperDate. The DutyTime argument is
            // bound as @Date here and in the update, while Date is used only as PayOperDate on
            // insert. OperId is written to PayOperId, and CheckOperId to the OperId column.
            string query0 = " select CheckAccountFlag from  PayAndCheckAccountFlow\r\n                                           where  BranchId=@BranchId " +
                                                     "and PayOperId=@OperId and convert(char(10), DutyTime, 120)=@Date and PayWay=@PayWay " +
                                                     "and CoinId=@CoinId ";
            DataTable dt = DbUtil.ConvertTable(this.Context.GetRecordReader(query0, CreateFlowParameters(BranchId, OperId, DutyTime, PayWay, CoinId).ToArray()));
            if (dt.Rows.Count == 0)
            {
                // For a new row only, a Date equal to today's local date in yyyy-MM-dd form is
                // replaced by the current date and time, so PayOperDate records when the save
                // happened. Other dates are stored as given, which means at midnight for a
                // date-only value.
                if (Date == DateTime.Now.ToString("yyyy-MM-dd"))
                {
                    Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                } 
                string query = "";
                List<SqlParameter> insertParameters = CreateFlowParameters(BranchId, OperId, Date, PayWay, CoinId);
                insertParameters.Add(CreateParameter("@DepositAmt", DepositAmt));
                insertParameters.Add(CreateParameter("@FactAmt", FactAmt));
                insertParameters.Add(CreateParameter("@FactCardCount", FactCardCount));
                insertParameters.Add(CreateParameter("@DiffAmt", DiffAmt));
                insertParameters.Add(CreateParameter("@CheckOperId", CheckOperId));
                insertParameters.Add(CreateParameter("@Flag", Flag));
                insertParameters.Add(CreateParameter("@Memo", Memo));
                insertParameters.Add(CreateParameter("@DutyTime", DutyTime));
                insertParameters.Add(CreateParameter("@NonBusinessAmt", NonBusinessAmt));

                // Flag "1" writes CheckAccountFlag '1' with CheckOperDate set to now, and does not
                // write SaveFlag. Any other Flag is written as CheckAccountFlag, with SaveFlag '1'
                // and no CheckOperDate. PayAmt and CardCount start at 0.
                if (Flag == "1")
                {

                    query = " Insert into PayAndCheckAccountFlow(BranchId,PayOperId,PayOperDate,PayWay,CoinId,PayAmt,CardCount,DepositAmt,FactAmt,FactCardCount,DiffAmt,OperId,CheckAccountFlag,CheckOperDate,Memo,DutyTime,NonBusinessAmt) \r\n                                  values(@BranchId,@OperId,@Date,@PayWay,@CoinId,'0','0',@DepositAmt,@FactAmt,@FactCardCount,@DiffAmt,@CheckOperId,@Flag,@CheckOperDate,@Memo,@DutyTime,@NonBusinessAmt)";
                    insertParameters.Add(CreateParameter("@CheckOperDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                }
                else
                {
                    query = " Insert into PayAndCheckAccountFlow(BranchId,PayOperId,PayOperDate,PayWay,CoinId,PayAmt,CardCount,DepositAmt,FactAmt,FactCardCount,DiffAmt,OperId,SaveFlag,CheckAccountFlag,Memo,DutyTime,NonBusinessAmt) \r\n                                  values(@BranchId,@OperId,@Date,@PayWay,@CoinId,'0','0',@DepositAmt,@FactAmt,@FactCardCount,@DiffAmt,@CheckOperId,'1',@Flag,@Memo,@DutyTime,@NonBusinessAmt)";
                }
                // The value returned by Context.Execute is converted to an int, and 0 makes the
                // method return false.
                if (Convert.ToInt32(this.Context.Execute(query, insertParameters.ToArray())) == 0)
                {
                    return false;
                }
                return true;
            }
            else
            {
                string query = "";
                // Once a row carries CheckAccountFlag '1', it is final, and further saves return
                // false without writing. A row saved with any other Flag can still be updated.
                if (dt.Rows[0]["CheckAccountFlag"].ToString() == "1")
                {
                    return false;
                }
                List<SqlParameter> updateParameters = CreateFlowParameters(BranchId, OperId, DutyTime, PayWay, CoinId);
                updateParameters.Add(CreateParameter("@FactAmt", FactAmt));
                updateParameters.Add(CreateParameter("@Flag", Flag));
                updateParameters.Add(CreateParameter("@DepositAmt", DepositAmt));
                updateParameters.Add(CreateParameter("@DiffAmt", DiffAmt));
                updateParameters.Add(CreateParameter("@CheckOperId", CheckOperId));
                updateParameters.Add(CreateParameter("@FactCardCount", FactCardCount));
                updateParameters.Add(CreateParameter("@Memo", Memo));
                // The update mirrors the insert: Flag "1" stamps CheckOperDate, and any other Flag
                // sets SaveFlag '1'. DepositAmt, FactAmt, FactCardCount, DiffAmt, CheckOperId and
                // Memo are overwritten, while PayAmt, CardCount and NonBusinessAmt keep their
                // stored values.
                if (Flag == "1")
                {
                    query = "Update PayAndCheckAccountFlow set FactAmt=@FactAmt,CheckAccountFlag=@Flag,CheckOperDate=@CheckOperDate,DepositAmt=@DepositAmt,DiffAmt=@DiffAmt,OperId=@CheckOperId,FactCardCount=@FactCardCount,Memo=@Memo\r\n                                          where BranchId=@BranchId " +
                                                     "and PayOperId=@OperId and convert(char(10), DutyTime, 120)=@Date and PayWay=@PayWay " +
                                                     "and CoinId=@CoinId ";
                    updateParameters.Add(CreateParameter("@CheckOperDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                }
                else
                {
                    query = "Update PayAndCheckAccountFlow set FactAmt=@FactAmt,CheckAccountFlag=@Flag,DepositAmt=@DepositAmt,DiffAmt=@DiffAmt,OperId=@CheckOperId,SaveFlag='1',FactCardCount=@FactCardCount,Memo=@Memo\r\n                                          where BranchId=@BranchId " +
                                                    "and PayOperId=@OperId and convert(char(10), DutyTime, 120)=@Date and PayWay=@PayWay " +
                                                    "and CoinId=@CoinId ";
                }
                if (Convert.ToInt32(this.Context.Execute(query, updateParameters.ToArray())) == 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 获取Flag
        /// </summary>
        /// <returns></returns>
        public string GetFlag(string BranchId, string OperId, string Date, string PayWay, string CoinId)
        {
            // Matches on the day of DutyTime, as SavePayAndCheckAccountFlow does. When no row
            // exists it returns "0", the same value AddPayAndCheckAccountFlow writes for a new
            // row.
            string query = " select CheckAccountFlag from  PayAndCheckAccountFlow\r\n                                           where  BranchId=@BranchId " +
                                                     "and PayOperId=@OperId and convert(char(10), DutyTime, 120)=@Date and PayWay=@PayWay " +
                                                     "and CoinId=@CoinId ";
            DataTable dt = DbUtil.ConvertTable(this.Context.GetRecordReader(query, CreateFlowParameters(BranchId, OperId, Date, PayWay, CoinId).ToArray()));
            if (dt.Rows.Count == 0)
            {
                return "0";
            }
            return dt.Rows[0]["CheckAccountFlag"].ToString();
        }

        /// <summary>
        /// 获取SaveFlag
        /// </summary>
        /// <returns></returns>
        public string GetSaveFlag(string BranchId, string OperId, string Date, string PayWay, string CoinId)
        {
            // Unlike GetFlag, matches on the day of PayOperDate, and returns "0" when no row
            // exists. With several matching rows, only the first is read.
            string query = " select SaveFlag from  PayAndCheckAccountFlow\r\n                                           where  BranchId=@BranchId " +
                                                     "and PayOperId=@OperId and convert(char(10), PayOperDate, 120)=@Date and PayWay=@PayWay " +
                                                     "and CoinId=@CoinId ";
            DataTable dt = DbUtil.ConvertTable(this.Context.GetRecordReader(query, CreateFlowParameters(BranchId, OperId, Date, PayWay, CoinId).ToArray()));
            if (dt.Rows.Count == 0)
            {
                return "0";
            }
            return dt.Rows[0]["SaveFlag"].ToString();
        }

        /// <summary>
        /// 获取备注
        /// </summary>
        /// <returns></returns>
        public string GetMemo(string BranchId, string OperId, string Date, string PayWay, string CoinId)
        {
            // Matches on the day of PayOperDate. It returns "" when no row exists, and otherwise
            // the stored Memo, which may itself be empty.
            string query = " select Memo from  PayAndCheckAccountFlow\r\n                                           where  BranchId=@BranchId " +
                                                     "and PayOperId=@OperId and convert(char(10), PayOperDate, 120)=@Date and PayWay=@PayWay " +
                                                     "and CoinId=@CoinId ";
            DataTable dt = DbUtil.ConvertTable(this.Context.GetRecordReader(query, CreateFlowParameters(BranchId, OperId, Date, PayWay, CoinId).ToArray()));
            if (dt.Rows.Count == 0)
            {
                return "";
            }
            return dt.Rows[0]["Memo"].ToString();
        }

        /// <summary>
        /// 获取付款方式名称
        /// </summary>
        /// <param name="PayWayId"></param>
        /// <returns></returns>
        public string GetPayWayName(string PayWayId)
        {
            // Returns "" when the id has no Payment row.
            string query = " select Name from  Payment\r\n                                           where  Id=@PayWayId ";
            DataTable dt = DbUtil.ConvertTable(this.Context.GetRecordReader(query, new SqlParameter[] { CreateParameter("@PayWayId", PayWayId) }));
            if (dt.Rows.Count == 0)
            {
                return "";
            }
            return dt.Rows[0]["Name"].ToString();
        }

        /// <summary>
        ///  货币名称
        /// </summary>
        /// <param name="CoinId"></param>
        /// <returns></returns>
        public string GetCoinName(string CoinId)
        {
            // Returns "" for a currency id with no Currency row.
            string query = " select Name from  Currency\r\n                                           where  Id=@CoinId ";
            DataTable dt = DbUtil.ConvertTable(this.Context.GetRecordReader(query, new SqlParameter[] { CreateParameter("@CoinId", CoinId) }));
            if (dt.Rows.Count == 0)
            {
                return "";
            }
            return dt.Rows[0]["Name"].ToString();
        }

        /// <summary>
        /// 根据小票号查询商品明细
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public IDataReader GetReturnItem(string SheetId)
        {
            // Returns every line of one sheet, with the header fields Sellway, vipid and Amount
            // repeated on each row, plus the item's POS flags, the assistant and the pick-up type.
            // ActualQty is netted against linked sheets as in SearchItemBySheet, but lines with
            // nothing left are kept. The inner joins on Item and Unit drop lines whose item or
            // unit row is missing, and a missing assistant gives an empty AssistantId and
            // AssistantName.
            string query = " SELECT A.Sellway\r\n                                        ,A.vipid \r\n                                        ,A.Amount\r\n                                        ,B.FlowId \r\n                                        ,C.Id ItemId\r\n                                        ,C.Name ItemName\r\n                                        ,C.Barcode Barcode\r\n                                        ,D.Name UnitName\r\n                                        ,B.ActualQty-ABS(isnull((select sum(ActualQty) from Retail,retailentry  where Retail.Id=retailentry.SheetId and \r\n                                         Retail.VoucherId=a.Id and retailentry.ItemId=b.ItemId ),0)) as ActualQty\r\n                                        ,B.OriginalPrice\r\n                                        ,B.ActualPrice\r\n                                        ,isnull(E.Id,'') AssistantId\r\n                                        ,isnull(E.Name,'') AssistantName\r\n                                        ,B.PickUpType\r\n                                        ,B.PromotionSheet\r\n                                        ,C.POSSwapFlag\r\n                                        ,C.POSDiscountFlag \r\n                                        ,C.POSBargainingFlag\r\n                                    FROM Retail A\r\n                                     INNER JOIN RetailEntry B ON A.Id= B.SheetId\r\n                                     INNER JOIN Item C ON B.ItemId= C.Id\r\n                                     INNER JOIN Unit D ON C.UnitId = D.Id\r\n                                     LEFT JOIN Operator E ON B.AssistantId = E.Id\r\n                                         WHERE A.Id=@SheetId ";


            return this.Context.GetRecordReader(query, new SqlParameter[] { CreateParameter("@SheetId", SheetId) });
        }
    }
}
