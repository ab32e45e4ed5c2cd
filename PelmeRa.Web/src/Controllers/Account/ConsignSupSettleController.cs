/*
 * Handles the web endpoints for supplier settlement sheets of type "NS". It filters the sheet
 * list, fills defaults for new sheets and looks up a supplier's last settlement date and payment
 * terms. It pulls the supplier's payable rows and sales rows into two detail tables, then
 * validates, saves, approves and reverses sheets. A page typically goes from supplier choice
 * through Page2Data and the HasSheetList or HasSupplierAccount checks to AddDetails, which fills
 * the DataTable shapes from GetTable and GetTable2. SaveEntity, or the OnValidate and OnSaveEntity
 * overrides, then check header against detail totals and stamp every detail row with the sheet Id.
 * The session user and a settlement-mode setting, read into a field when the controller is
 * constructed, are the state shared across calls.
 */
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Bll.Retail;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Account
{
    /// <summary>
    /// 供应商结算单(浙江)---供应商折扣结算(浙江)
    /// </summary>
    public class ConsignSupSettleController : SheetPageController<ConsignSupSettle>
    {

        /// <summary>
        /// Loaded once per controller instance, keyed by the setting name and the session user's
        /// organ number; only its Value is read, by OnLoadListPage, which passes it to the list
        /// page.
        /// </summary>
        private SysSetting ssAccountSettleMode = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("AccountSupplierSettlementByBranchAndDate", Sess.User.OrganNo);

        #region 重载方法

        protected override string GetFuncId()
        {
            return "0991";
        }

        /// <summary>
        /// 通过列表条件 过滤SQL语句
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(object obj)
        {
            // Starting from " 1=1 " gives every appended condition a valid predicate to follow, so
            // an empty or null filter object still yields a usable WHERE clause.
            string sql = " 1=1 ";

            // When no filter object is posted, no date range is added at all and only the
            // supplier-grant condition below can narrow the list.
            if (obj != null)
            {
                string datefrom = "";
                string dateto = "";
                JObject o = obj as JObject;
                foreach (var prop in o)
                {
                    // The two date keys are only collected here, so the range is appended once
                    // after the loop, with defaults for whichever end is missing.
                    if (prop.Key == "OperDateFrom") { datefrom = prop.Value.ToString(); continue; }
                    if (prop.Key == "OperDateTo") { dateto = prop.Value.ToString(); continue; }
                    if (prop.Key == "Id")
                    {
                        // Id uses the double-sided LIKE helper, so a partial sheet number matches,
                        // while OperId, SupplierId and ApproveFlag below must match exactly.
                        SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(prop.Value));
                    }
                    else if (prop.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref sql, "a.OperId", BaseUtil.VarToStr(prop.Value));
                    }
                    else if (prop.Key == "SupplierId")
                    {
                        SqlUtil.AndQSame(ref sql, "a.SupplierId", BaseUtil.VarToStr(prop.Value));
                    }
                    else if (prop.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sql, "a.ApproveFlag", BaseUtil.VarToStr(prop.Value));
                    }
                    else if (Regex.IsMatch(prop.Key, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        // Reached only for keys that are plain identifiers (a letter or
                        // underscore, then letters, digits or underscores), which are used as a
                        // column of alias a with partial matching; keys such as "a.b" or "x y" are
                        // silently dropped.
                        SqlUtil.AndQDoubleLike(ref sql, "a." + prop.Key, BaseUtil.VarToStr(prop.Value));
                    }
                }
                //起始日期
                DateTime operdatefrom = string.IsNullOrEmpty(datefrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(datefrom);
                //间隔天数 转换为结束日期
                DateTime operdateto = string.IsNullOrEmpty(dateto) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(dateto);
                // 三个参数类型数量必须一致
                SqlUtil.AndQSmallDate(ref sql, "a.operDate", operdatefrom.ToString("yyyy-MM-dd"), operdateto.ToString("yyyy-MM-dd"));
            }

            //加入首营供应商基地授权过滤
            if (!EntityBiz<OperatorBiz, Operator>.Proxy.Load(Sess.User.ID).GrantSupplierFlag)
            {
                // Applied whether or not a filter object was posted: when the session user's
                // operator record lacks GrantSupplierFlag, only sheets of suppliers listed for
                // that operator in OperatorSupplierGrant remain visible.
                sql += " and a.SupplierId  in (   select OperatorSupplierGrant.SupplierId FROM OperatorSupplierGrant  LEFT join Operator on OperatorSupplierGrant.OperId=Operator.Id  WHERE OperId='" + Sess.User.ID + "' and GrantSupplierFlag<>'1' ) ";
            }



            return sql;

        }
        /// <summary>
        /// 列表初始化
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadListPage()
        {
            // The default query range comes from the session user's own settings and is returned
            // together with the settlement-mode setting value for the list page to use.
            string start = this.user.SheetQueryDaysBegin;
            string stop = this.user.SheetQueryDaysEnd;
            return new
            {
                DateFrom = start,
                DateTo = stop,
                AccountSettlementByBranchAndDate = ssAccountSettleMode.Value

            };
        }
        /// <summary>
        /// 新建单据
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(ConsignSupSettle entity)
        {
            entity.OperDate = System.DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.BranchFlag = "0";
            entity.PayWay = "A";
            // New sheets are stamped with the session operator, BranchFlag "0" and PayWay "A";
            // formatting yesterday as yyyy-MM-dd and parsing it back sets SettleDate to yesterday
            // at midnight.
            entity.SettleDate = BaseUtil.VarToDate(DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        }

        #endregion

        /// <summary>
        /// SQL字符串转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal; a null
            // input comes back as null. HasSheetList and HasSheetListInfo use it when building
            // their filters.
            return value == null ? null : value.Replace("'", "''");
        }

        #region AddLine功能相关


        /// <summary>
        /// 判断供应商是否存在未执行的结算单
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult HasSheetList(ConsignSupSettle entity)
        {
            ObjResult result = new ObjResult();
            // Status stays 0, meaning the supplier is blocked, unless no unapproved sheet is
            // found.
            result.Status = 0;

            //构造查询语句 供应商只能有一个未审核的结算单
            string sqlBranch = ""; //查询条件添加单店
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                // BranchId is a ';'-separated list; trimming ';' from both ends stops an empty
                // first or last item, and the EXISTS keeps only sheets with at least one sales row
                // at one of the listed branches, split in the database by Sys_Fn_Split_By_Char.
                sqlBranch = " and Exists(select 1 from ConsignSupSettleSale where SheetId=a.Id and BranchId in(select SplitContent from  Sys_Fn_Split_By_Char('"+ EscapeSql(entity.BranchId.Trim(';')) + "',';')))";
            }
            EntityParams eps = new EntityParams();
            // Only unapproved sheets (ApproveFlag '0') of this supplier count, optionally narrowed
            // by the branch condition above.
            eps.SqlFilter = " 1=1 and a.ApproveFlag='0' and a.SupplierId='" + EscapeSql(entity.SupplierId) + "' "+ sqlBranch;
            var lt = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.ListByParams(eps);
            if(lt.Count > 0)
            {
                // When several unapproved sheets exist, the message names only the first one
                // returned.
                result.Msg = string.Format("此供应商存在未审核的单据{0}，请处理后才能进行下次结算。", lt.First().Id);
                return result;
            }
            else
            {
                result.Status = 1;
            }
            return result;
        }

        #endregion

        #region JS逻辑  重新计算表头应付金额
        /// <summary>
        /// 供应商选择 查询供应商资料 及供应商末次结算日期
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public object Page2Data(ConsignSupSettle entity)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };

            //初始化供应商单位末次结算日期
            DateTime sd = DateTime.MinValue;
            // The supplier key is decoded before the lookup, the cutoff argument is left empty and
            // null branch values are passed as ""; a result of DateTime.MinValue is treated below
            // as no earlier settlement.
            sd = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.GetLastPayDate(BaseUtil.DecodeKeyAsStr(entity.SupplierId),"", BaseUtil.VarToStr(entity.BranchFlag, ""),BaseUtil.VarToStr(entity.BranchId,""));
            if (sd != DateTime.MinValue)
            {
                // Drops the time part so the later date arithmetic works on whole days.
                sd = BaseUtil.VarToDate(sd).Date;
            }

            if (sd != DateTime.MinValue)
            {
                // With no earlier settlement, LastPayDate keeps whatever value was posted;
                // ToShortDateString formats the date with the server's current culture.
                entity.LastPayDate = sd.ToShortDateString();
            }

            Supplier supplierFind = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(entity.SupplierId);
            //付款周期
            entity.SellWay = supplierFind.SaleWayName;
            //结算方式
            entity.SettleFlag = supplierFind.SettleFlagName;
            // PayDate defaults to yesterday at midnight before the term rules below are
            // considered.
            entity.PayDate = BaseUtil.VarToDate(DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
            // SettleFlag "1" means a number of settlement days, "2" a fixed day of the month, and
            // any other value clears the label and day shown on the page.
            switch (supplierFind.SettleFlag)
            {
                case "1"://账期方式
                    {
                        entity.LblSettleDay = "结算天数";
                        entity.SettleDay = BaseUtil.VarToStr(supplierFind.SettleDays);
                        if (!string.IsNullOrEmpty(entity.LastPayDate))
                        {
                            if (supplierFind.SettleDays > 0)
                            {
                                DateTime pd = sd.Date;

                                // The candidate date is the last settlement plus SettleDays, e.g.
                                // last settled on the 10th with 15 days gives the 25th; it
                                // replaces PayDate only when both conditions below hold.
                                DateTime tempDate = pd.AddDays(supplierFind.SettleDays);
                                if (DateUtil.Compare(TimeType.Day, tempDate, DateTime.Today) > 0 && entity.PayDate < BaseUtil.VarToDate("2000-01-01"))
                                {
                                    entity.PayDate = BaseUtil.VarToDate(tempDate.ToShortDateString());
                                }
                            }
                        }
                        break;
                    }
                case "2"://固定时间内方式
                    {
                        //截至时间=  应付款=上次付款日1个月+结算日
                        entity.LblSettleDay = "结账日";
                        entity.SettleDay = BaseUtil.VarToStr(supplierFind.SettleDay);
                        if (!string.IsNullOrEmpty(entity.LastPayDate))
                        {
                            if (supplierFind.SettleDay > 0)
                            {
                                DateTime pd = sd.Date;
                                //计算下月的最大天数
                                DateTime nextMoth = pd.AddMonths(1);
                                int dayOfNextMoth = DateTime.DaysInMonth(nextMoth.Year, nextMoth.Month);


                                // The configured day is clamped to the length of the month after
                                // the last settlement, e.g. SettleDay 31 with a following February
                                // of 28 days gives the 28th, so the DateTime constructor below
                                // cannot receive an invalid day.
                                int settleDay = ((supplierFind.SettleDay > dayOfNextMoth) ? dayOfNextMoth : supplierFind.SettleDay);
                                DateTime tempDate = new DateTime(nextMoth.Year, nextMoth.Month, settleDay);

                                if (DateUtil.Compare(TimeType.Day, tempDate, DateTime.Today) > 0 && entity.PayDate < BaseUtil.VarToDate("2000-01-01"))
                                {
                                    entity.PayDate = BaseUtil.VarToDate(tempDate.ToShortDateString());
                                }
                            }
                        }
                        break;
                    }
                default:
                    {
                        // Suppliers without a recognised settlement flag get an empty label and
                        // day.
                        entity.LblSettleDay = "";
                        entity.SettleDay = "";
                        break;
                    }
            }
            result.Status = 1;
            // The page receives both the status and the entity, now filled with supplier terms,
            // last pay date and pay date.
            return new
            {
                Result = result,
                Supplier = entity
            };

        }
        #endregion

        #region 页面JS
        /// <summary>
        /// 判断供应商是否存在账款
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public object HasSupplierAccount(ConsignSupSettle entity)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;
            // A PayDate earlier than 1900-01-02, which includes an unset DateTime, is treated as
            // no date entered.
            if (entity.PayDate < Convert.ToDateTime("1900-01-02"))
            {
                result.Msg = "本次结算日期不能为空";
                return result;
            }
            if (DateUtil.Compare(TimeType.Day, BaseUtil.VarToDate(entity.PayDate), DateTime.Today) < 0)
            {
                result.Msg = "本次结算日期不能大于今天";
                return result;
            }
            //更新产生应付数据
            DataSet ostoreDs = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.GetConsignSupplierAccount(entity.SupplierId, entity.PayDate.ToString("yyyy-MM-dd") + " 23:59:59", Sess.User.ID,entity.BranchFlag,entity.BranchId);
            //联营入库单应扣除的数据
            DataTable dtstore = new DataTable();
            DataTable dtsale = new DataTable();
            // Table 0 holds the payable rows and table 1 the sales rows; missing sales are checked
            // first, so they block settlement even when payable rows exist, and a null data set
            // skips both checks and reports success.
            if (ostoreDs != null)
            {
                dtstore = ostoreDs.Tables[0];
                //应付款和返利方式 2个sql共用此结果集
                if (ostoreDs.Tables[1].Rows.Count == 0)
                {
                    result.Msg = "此供应商在此结算期间没有产生对应销售数据，无需结算。";
                    return result;
                }
                if (dtstore.Rows.Count == 0)
                {
                    result.Msg = "供应商没有账款信息,或往来账已平衡。";
                    return result;
                }

            }

            result.Status = 1;
            return result;
        }

        #endregion

        #region 新增单据 JS逻辑交互
        /// <summary>
        /// 供应商选择也用此方法
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public Object AddDetails(ConsignSupSettle entity)
        {
            // Status "0" builds details for a new sheet, querying up to the end of PayDate and
            // honouring the chosen branch flag and branch id.
            return GetDetails(entity, "0");
        }

        /// <summary>
        /// 重新获取明细 详情显示不取上单明细
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public Object AddDetailsInfo(ConsignSupSettle entity)
        {
            // Status "1" rebuilds details for an existing sheet, querying up to the end of its
            // SettleDate with no branch restriction.
            return GetDetails(entity,"1");
        }

        /// <summary>
        /// 获取明细行
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public Object GetDetails(ConsignSupSettle entity,string status)
        {
            // Status 0 is returned alone on failure; success returns the status together with the
            // filled entity and both detail tables.
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            // 明细1
            DataTable dtable = GetTable();
            // 明细2
            DataTable dtable2 = GetTable2();

            //初始化供应商单位末次结算日期
            DateTime sd = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.GetLastPayDate(BaseUtil.DecodeKeyAsStr(entity.SupplierId), "", null, null);
            // For a supplier never settled, the lookup yields DateTime.MinValue, whose formatted
            // year "0001" is caught below.
            string lastPayDate = sd.ToString("yyyy-MM-dd");

            //若是旧单,则获取上上单的数据
            if (!entity.IsNewEntity && EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.IsExists(entity.Id))
            {
                DateTime stlDate = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.Load(entity.Id).SettleDate;
                sd = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.GetLastPayDate(BaseUtil.DecodeKeyAsStr(entity.SupplierId), stlDate.ToString("yyyy-MM-dd"), null, null);
                lastPayDate = sd.ToString("yyyy-MM-dd");
            }

            // With no previous settlement the period starts at 2010-01-01; otherwise it starts the
            // day after the last settlement, e.g. last settled on the 9th gives a start on the
            // 10th.
            if (lastPayDate.Contains("0001"))
            {
                lastPayDate = "2010-01-01";
            }
            else
            {
                //获取结束日期+1
                DateTime s1 = BaseUtil.VarToDate(lastPayDate);
                s1 = s1.AddDays(1);
                s1 = s1.Date;
                lastPayDate = s1.ToString("yyyy-MM-dd");
            }

            entity.LastPayDate = lastPayDate;


            //更新产生应付数据
            DataSet ostoreDs = null;
            //联营入库单应扣除的数据
            DataTable dtstore = new DataTable();
            DataTable dtsale = new DataTable();
            //新单方式 按门店区分
            if (status == "0")
            {
                ostoreDs = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.GetConsignSupplierAccount(entity.SupplierId, entity.PayDate.ToString("yyyy-MM-dd") + " 23:59:59", Sess.User.ID, entity.BranchFlag, entity.BranchId);
            }
            else //详情方式 按总店来查
            {
                ostoreDs = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.GetConsignSupplierAccount(entity.SupplierId, entity.SettleDate.ToString("yyyy-MM-dd") + " 23:59:59", Sess.User.ID, null, null);
            }
            
            // A missing data set or one with fewer than two tables is reported as having nothing
            // to settle, which also guards the indexing of tables 0 and 1 below.
            if (ostoreDs == null || ostoreDs.Tables.Count < 2)
            {
                result.Msg = "供应商没有账款信息,或往来账已平衡";
                return result;
            }
            dtstore = ostoreDs.Tables[0];
            dtsale = ostoreDs.Tables[1];

            // FlowIds continue from the current maximum for entry rows; the post-increment gives
            // the first row that value itself, e.g. 100 yields 100, 101, 102.
            int MaxFlowId = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.GetMaxFlowIdOnEntry();
            foreach (DataRow dr in dtstore.Rows)
            {

                DataRow row = dtable.NewRow();
                row["FlowId"] = MaxFlowId++;
                row["SheetId"] = ""; //单据编号
                row["VoucherId"] = BaseUtil.VarToStr(dr["SheetId"]); //订单编号
                
                row["RPFlag"] = BaseUtil.VarToInt(dr["RPFlag"]);

                //是否红蓝冲 
                string sId = BaseUtil.VarToStr(dr["SheetId"]).Trim();
                bool isRed = false;
                //起始为快调单  KJ开头的
                if (sId == "")
                {
                    // Rows with a blank SheetId, or one longer than two characters that starts
                    // with "KJ", are treated as red rows; for them the PaidQty and PayQty columns
                    // already hold amounts.
                    isRed = true;
                }
                if (sId.Length > 2 && sId.Substring(0, 2) == "KJ")
                {
                    isRed = true;
                }


                row["ItemId"] = BaseUtil.VarToStr(dr["ItemId"]);
                row["Barcode"] = BaseUtil.VarToStr(dr["Barcode"]); //商品条码
                row["ActualQty"] = BaseUtil.VarToFloat(dr["ActualQty"]); //数量
                // The price shown is per pack (unit price times UnitFactor), while the amounts
                // below multiply the source's per-unit ActualPrice by unit quantities.
                row["ActualPrice"] = BaseUtil.VarToFloat(dr["ActualPrice"]) * BaseUtil.VarToFloat(dr["UnitFactor"]); //单价
                row["ItemName"] = BaseUtil.VarToStr(dr["ItemName"]); //商品名称
                row["BranchName"] = BaseUtil.VarToStr(dr["BranchName"]); //门店名称
                row["UnitFactor"] = BaseUtil.VarToFloat(dr["UnitFactor"]); //商品规格
                // Pack quantity is units divided by the factor, e.g. 24 units with factor 6 gives
                // 4.
                row["ItemQty"] = BaseUtil.VarToFloat(dr["ActualQty"])/BaseUtil.VarToFloat(dr["UnitFactor"]); //每批数量
                row["PaidQty"] = isRed ? 0 : BaseUtil.VarToFloat(dr["PaidQty"]); //已付款数量
                row["PaidAmt"] = isRed ?  BaseUtil.VarToFloat(dr["PaidQty"]): BaseUtil.VarToFloat(dr["ActualPrice"]) * BaseUtil.VarToFloat(dr["PaidQty"]); //已付款金额
                row["SaleQty"] = BaseUtil.VarToFloat(dr["SaleQty"]); //销售数量
                row["PayQty"] = isRed ? 0: BaseUtil.VarToFloat(dr["PayQty"]); //结算数量
                // For a normal row with ActualPrice 2.5, PayQty 4 and PaidQty 1, PayAmt is 10,
                // PaidAmt 2.5 and NotPaidAmt 7.5; a red row with PayQty 10 and PaidQty 4 shows
                // zero quantities, PayAmt 10 and NotPaidAmt 6.
                row["PayAmt"] = isRed ? BaseUtil.VarToFloat(dr["PayQty"]): BaseUtil.VarToFloat(dr["ActualPrice"]) * BaseUtil.VarToFloat(dr["PayQty"]); //本次付款金额
                if (isRed)
                {
                    row["NotPaidAmt"] = BaseUtil.VarToFloat(dr["PayQty"]) - BaseUtil.VarToFloat(dr["PaidQty"]); //未付款金额
                }
                else
                {
                    row["NotPaidAmt"] = BaseUtil.VarToFloat(dr["ActualPrice"]) * (BaseUtil.VarToFloat(dr["PayQty"]) - BaseUtil.VarToFloat(dr["PaidQty"])); //未付款金额
                }
                row["Memo"] = BaseUtil.VarToStr(dr["Memo"]);
                row["BranchId"] = BaseUtil.VarToStr(dr["BranchId"]); //门店ID


                dtable.Rows.Add(row);
            }

            // Sales rows take their own FlowId sequence, continuing from GetMaxFlowIdOnSale in the
            // same way as the entry rows.
            int MaxFlowId2 = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.GetMaxFlowIdOnSale();
            foreach (DataRow dr in dtsale.Rows)
            {

                DataRow row = dtable2.NewRow();
                row["FlowId"] = MaxFlowId2++;
                row["SheetId"] = ""; //单据编号
                string vid = BaseUtil.VarToStr(dr["SheetId"]);
                row["VoucherId"] = vid; //订单编号
                row["BranchId"] = BaseUtil.VarToStr(dr["BranchId"]); //门店ID

                //获取单据类型
                string securyt_Mode = "";
                // The first two characters of the voucher id select the sheet-type label; any
                // other prefix leaves SheetType empty.
                switch (vid.Substring(0, 2))
                {
                    case "RT":
                        securyt_Mode = "零售";
                        break;
                    case "SI":
                        securyt_Mode = "批发销售";
                        break;
                    case "RI":
                        securyt_Mode = "批发退货";
                        break;
                    case "PQ":
                        securyt_Mode = "快速盘点";
                        break;
                    case "PH":
                        securyt_Mode = "盘点审批";
                        break;
                    default:
                        break;
                }


                row["SheetType"] = securyt_Mode;
                row["ItemId"] = BaseUtil.VarToStr(dr["ItemId"]);
                row["Barcode"] = BaseUtil.VarToStr(dr["Barcode"]); //商品条码
                row["ItemName"] = BaseUtil.VarToStr(dr["ItemName"]); //商品名称
                row["BranchName"] = BaseUtil.VarToStr(dr["BranchName"]); //门店名称
                row["UnitFactor"] = BaseUtil.VarToFloat(dr["UnitFactor"]); //商品规格
                row["ActualQty"] = BaseUtil.VarToFloat(dr["ActualQty"]); //销售数量
                // Converts units sold into packs using the same division by UnitFactor as ItemQty
                // above.
                row["SaleQty"] = BaseUtil.VarToFloat(BaseUtil.VarToFloat(dr["ActualQty"]) / BaseUtil.VarToFloat(dr["UnitFactor"])); //规格单位销售数量
                row["VoucherDate"] = BaseUtil.VarToDate(dr["SheetDate"]); //销售日期


                dtable2.Rows.Add(row);
            }

            // Bank, account, address and tax data are copied only when the supplier record loads;
            // otherwise the posted values stay.
            Supplier Sup = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(entity.SupplierId);
            if (Sup != null)
            {
                entity.AccountNo = Sup.AccountNo;
                entity.Addr = BaseUtil.VarToStr(Sup.Addr);
                entity.Bank = BaseUtil.VarToStr(Sup.Bank);
                entity.TaxNo = BaseUtil.VarToStr(Sup.TaxNo);
            }
            result.Status = 1;
            return new
            {
                Result = result,
                Supplier = entity,
                Details = dtable,
                Details2 = dtable2,
            };
        }

        /// <summary>
        /// 新增单据返回的行数据
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable()
        {
            // Column names must match the keys GetDetails writes; columns added by name alone have
            // the string data type, so numbers and dates written into them are stored as text.
            var result = new DataTable
            {
                Columns = {
                    "FlowId",
                    "SheetId",
                    "VoucherId",
                    "RPFlag",
                    "ItemId",
                    "Barcode", "ActualQty", "ActualPrice", "ItemName", "BranchName", "UnitFactor", "ItemQty", "PaidQty", "PaidAmt", "NotPaidAmt", "SaleQty", "PayQty", "PayAmt", "Memo", "BranchId"
                }
            };

            return result;
        }
        /// <summary>
        /// 返回的第2行数据
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable2()
        {
            // Shape of the sales detail table, filled by the second loop of GetDetails.
            var result = new DataTable
            {
                Columns = {
                    "FlowId",
                    "SheetId",
                    "VoucherId",
                    "BranchId",
                    "SheetType",
                    "ItemId",
                    "Barcode", "ItemName", "BranchName", "UnitFactor", "ActualQty", "SaleQty", "VoucherDate"
                }
            };

            return result;
        }
        #endregion

        #region 保存单据
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public object SaveEntity(ConsignSupSettle entity)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };

            //验证表头的金额与明细的金额是否相等
            double poSums = entity.Details.Sum(x => Math.Round(x.PayAmt, 2));
            // Each detail PayAmt is rounded to two decimals before summing and compared with the
            // header's rounded SheetPayAmt, so any difference at all rejects the save; e.g.
            // details 10.004 and 5.006 sum to 15.01, so a header of 15.00 fails.
            if (Math.Abs(BaseUtil.VarToFloat(entity.SheetPayAmt, 2) - BaseUtil.VarToFloat(poSums, 2)) > 0)
            {
                result.Msg = "本次付款金额与应付结算金额不相等。";
                return result;
            }

            //验证销售数量是否大于入库数量
            double SaleQty = BaseUtil.VarToFloat(entity.Details2.Sum(x => BaseUtil.VarToDecimal(x.ActualQty)), 3);
            double PayQty = BaseUtil.VarToFloat(entity.Details.Sum(x => BaseUtil.VarToDecimal(x.PayQty)), 3);
            // Totals are rounded to three decimals; sales recorded in the second table may not
            // exceed the quantity being paid in the first.
            if (SaleQty > PayQty)
            {
                result.Msg = "结算期间内的销售数量大于入库数量，请核对库存再结。";
                return result;
            }

            // The sheet amount comes from the rounded detail sum, not from the posted header
            // value.
            entity.SheetAmt = BaseUtil.VarToFloat(poSums, 2);

            if (entity.IsNewEntity)
            {
                // A new sheet gets an "NS" number and operator stamps here; SettleDate is set to
                // 23:59:59 of PayDate, the same cutoff GetDetails used to fetch the rows.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("NS", Sess.User.OrganNo);
                entity.Type = "NS";
                entity.RedState = "0";
                entity.OperDate = System.DateTime.Now;
                entity.OperBranchId = Sess.User.OrganNo;
                entity.OperId = Sess.User.ID;
                entity.OperName = Sess.User.Name;
                entity.SettleDate = BaseUtil.VarToDate(entity.PayDate.ToString("yyyy-MM-dd") + " 23:59:59");               
            }

            // Runs after the Id assignment so new sheets link every detail row to the freshly
            // issued number.
            foreach (ConsignSupSettleEntry d in entity.Details)
            {               
                d.SheetId = entity.Id;
            }
            foreach (ConsignSupSettleSale d in entity.Details2)
            {
                d.SheetId = entity.Id;
            }

            // PayWay is forced to "A" for every save through this endpoint.
            entity.PayWay = "A";
            //初始供应商银行 银行账号 电话 地址和电话
            Supplier sup = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(entity.SupplierId);
            // Supplier bank, account, address and tax number are re-read at save time, overriding
            // whatever the page posted.
            entity.AccountNo = BaseUtil.VarToStr(sup.AccountNo);
            entity.Addr = BaseUtil.VarToStr(sup.Addr);
            entity.Bank = BaseUtil.VarToStr(sup.Bank);
            entity.TaxNo = BaseUtil.VarToStr(sup.TaxNo);


            // Status is set before the insert and reset to 0 with the exception message if the
            // service client's Insert throws.
            result.Status = 1;

            try
            {
                WebGlobal.CreateSvcClient(typeof(ConsignSupSettle)).Insert(entity);
            }
            catch (Exception ex)
            {
                result.Status = 0;
                result.Msg = ex.Message;
            }
            return new
            {
                Result = result,
                Supplier = entity
            };
        }
        #endregion
              

        /// <summary>
        /// 页面加载数据 付款方式
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override object OnLoadPage(ConsignSupSettle entity)
        {
            // Only payment methods whose FlagStr is "1" or "2" are offered to the page.
            var pmts = EntityBiz<PaymentBiz, Payment>.Proxy.getAllPayment().Where(c => c.FlagStr == "1" || c.FlagStr == "2").ToList();
            return new
            {
                listPayment = pmts
            };
        }

        /// <summary>
        /// 判断供应商是否存在未执行的结算单
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult HasSheetListInfo(ConsignSupSettle entity)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;

            //构造查询语句 供应商只能有一个未审核的结算单
            string supplierId = entity.SupplierId;
            EntityParams eps = new EntityParams();
            // Unlike HasSheetList, no branch condition is added here.
            eps.SqlFilter = " 1=1 and a.ApproveFlag='0' and a.SupplierId='" + EscapeSql(supplierId) + "' ";
            var lt = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.ListByParams(eps);
            // An existing unapproved sheet blocks only new entities, so editing a sheet that is
            // itself unapproved is not stopped by its own presence.
            if((entity.IsNewEntity && lt.Count>0))
            {
                result.Msg = "供应商有未审核的结算单，请处理后才能进行下次结算。";
                return result;
            }
            //更新产生应付数据
            DataSet ostoreDs = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.GetConsignSupplierAccount(supplierId, entity.SettleDate.ToString("yyyy-MM-dd") + " 23:59:59", Sess.User.ID, null, null);
            //联营入库单应扣除的数据
            DataTable dtstore = new DataTable();
            DataTable dtsale = new DataTable();
            // A null data set skips the two checks below and the method reports success.
            if (ostoreDs != null)
            {
                dtstore = ostoreDs.Tables[0];
                //应付款和返利方式 2个sql共用此结果集
                if (ostoreDs.Tables[1].Rows.Count == 0)
                {
                    result.Msg = "此供应商在此结算期间没有产生销售数据，无需结算。";
                    return result;
                }
                if (dtstore.Rows.Count == 0)
                {
                    result.Msg = "供应商没有账款信息,或往来账已平衡。";
                    return result;
                }

            }

            result.Status = 1;
            return result;
        }


        /// <summary>
        /// 加载实体
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnLoadEntity(ConsignSupSettle entity)
        {
            //初始化供应商单位末次结算日期
             DateTime sd = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.GetLastPayDate(BaseUtil.DecodeKeyAsStr(entity.SupplierId), "", null, null);
            // Repeats the start-date rule from GetDetails: an unsettled supplier starts at
            // 2010-01-01, otherwise the day after the previous settlement, using the sheet's own
            // SettleDate for saved sheets.
            string lastPayDate = sd.ToString("yyyy-MM-dd");
            //若是旧单,则获取上上单的数据
            if (!entity.IsNewEntity && EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.IsExists(entity.Id))
            {
                DateTime stlDate = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.Load(entity.Id).SettleDate;
                sd = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.GetLastPayDate(BaseUtil.DecodeKeyAsStr(entity.SupplierId), stlDate.ToString("yyyy-MM-dd"), null, null);
                lastPayDate = sd.ToString("yyyy-MM-dd");
            }

            if (lastPayDate.Contains("0001"))
            {
                lastPayDate = "2010-01-01";
            }
            else
            {
                //获取结束日期+1
                DateTime s1 = BaseUtil.VarToDate(lastPayDate);
                s1 = s1.AddDays(1);
                s1 = s1.Date;
                lastPayDate = s1.ToString("yyyy-MM-dd");

            }
            entity.LastPayDate = lastPayDate;
        }

        #region 第二版验证操作
        /// <summary>
        /// 验证单据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        protected override ObjResult OnValidate(ConsignSupSettle entity)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };

            //备注不能超过50个汉字 100个字节
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }
            //结算日期不填或者大于当天
            if (BaseUtil.VarToDate(entity.SettleDate.ToString("yyyy-MM-dd")) > BaseUtil.VarToDate(DateTime.Now.ToString("yyyy-MM-dd")))
            {
                // Both sides are reduced to date-only strings and reparsed, so a SettleDate of
                // today at 23:59:59 still passes.
                result.Msg = "结算日期不能大于当天。";
                return result;
            }

            //重新验证一次单据金额
            double poSum = entity.Details.Sum(x => x.PayAmt);
            //验证表头的金额与明细的金额是否相等
            if (Math.Abs(BaseUtil.VarToFloat(entity.SheetPayAmt, 2) - BaseUtil.VarToFloat(poSum, 2)) > 0)
            {
                // Here the detail amounts are summed unrounded and only the total is rounded,
                // unlike SaveEntity; e.g. three rows of 1.004 give 3.01 here but 3.00 there, so a
                // header of 3.01 passes only this check.
                result.Msg = "本次付款金额与应付结算金额不相等。";
                return result;
            }
            //验证销售数量是否大于入库数量
            double SaleQty = BaseUtil.VarToFloat(entity.Details2.Sum(x => BaseUtil.VarToDecimal(x.ActualQty)), 3);
            // Same three-decimal quantity rule as SaveEntity: sales may not exceed the paid
            // quantity.
            double PayQty = BaseUtil.VarToFloat(entity.Details.Sum(x => BaseUtil.VarToDecimal(x.PayQty)), 3);
            if (SaleQty > PayQty)
            {
                result.Msg = "结算期间内的销售数量大于入库数量，请核对库存再结。";
                return result;
            }



            //验证PI,SI,RI单据是否已红冲
            string vouchers_rt = "";
            foreach (ConsignSupSettleEntry d in entity.Details)
            {
                if (!string.IsNullOrEmpty(d.VoucherId))
                {
                    // Only the first two characters, upper-cased, choose the sheet type; "PI" maps
                    // to ReceivingNote and any other prefix passes an empty type to the red-state
                    // check.
                    string vid = d.VoucherId.Substring(0, 2).ToUpper();
                    string sheetTp_rt = "";

                    if (vid == "PI")
                    {
                        sheetTp_rt = "ReceivingNote";
                    }

                    if (DataBiz<SheetBiz>.Proxy.Check_VoucherRedStateFlag(sheetTp_rt, d.VoucherId))
                    {
                        // The first red voucher found ends the loop and becomes the rejection
                        // message.
                        vouchers_rt = "结算失败:单据[" + d.VoucherId + "]已被红冲,不能结算.";
                        break;
                    }
                }
            }

            if (vouchers_rt.Trim().Length > 0)
            {
                result.Msg = vouchers_rt;
                return result;
            }

            string vouchers_rt2 = "";
            foreach (ConsignSupSettleSale d in entity.Details2)
            {
                if (!string.IsNullOrEmpty(d.VoucherId))
                {
                    string vid = d.VoucherId.Substring(0, 2).ToUpper();
                    string sheetTp_rt = "";

                    // Both "SI" and "RI" vouchers are checked as SalesTicket; other prefixes pass
                    // an empty type.
                    if (vid == "SI")
                    {
                        sheetTp_rt = "SalesTicket";
                    }
                    else if (vid == "RI")
                    {
                        sheetTp_rt = "SalesTicket";
                    }

                    if (DataBiz<SheetBiz>.Proxy.Check_VoucherRedStateFlag(sheetTp_rt, d.VoucherId))
                    {
                        vouchers_rt2 = "结算失败:单据[" + d.VoucherId + "]已被红冲,不能结算.";
                        break;
                    }
                }
            }

            if (vouchers_rt2.Trim().Length > 0)
            {
                result.Msg = vouchers_rt2;
                return result;
            }

            result.Status = 1;
            return result;
        }
        #endregion

        /// <summary>
        ///  保存实体
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(ConsignSupSettle entity)
        {
            // SheetAmt is the unrounded detail sum rounded once to two decimals, the same total
            // OnValidate compares.
            double poSum = entity.Details.Sum(x => x.PayAmt);
            entity.SheetAmt = BaseUtil.VarToFloat(poSum, 2);

            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("NS", Sess.User.OrganNo);
                entity.Type = "NS";
                entity.RedState = "0";
                entity.OperDate = System.DateTime.Now;
                entity.OperBranchId = Sess.User.OrganNo;
                entity.OperId = Sess.User.ID;
                entity.OperName = Sess.User.Name;
                // Unlike SaveEntity, a new sheet keeps its posted SettleDate here rather than
                // being moved to 23:59:59.
                entity.SettleDate = BaseUtil.VarToDate(entity.SettleDate);
             
            }

            // Every entry and sales row is linked to the sheet Id, new or existing.
            foreach (ConsignSupSettleEntry d in entity.Details)
            {
                d.SheetId = entity.Id;
            }
            foreach (ConsignSupSettleSale d in entity.Details2)
            {
                d.SheetId = entity.Id;
            }
        }


        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="id"></param>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            // Approval passes null for both sheet arguments; OnReverse uses the same call with the
            // red copy and the original.
            EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.Approve(id, Sess.User.ID, Sess.User.OperBranchId, null, null);

            // Status 1 is returned whenever Approve returns without throwing.
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 红冲
        /// </summary>
        /// <param name="id"></param>
        protected override ObjResult OnReverse(string id)
        {
            ObjResult result = new ObjResult();
            ConsignSupSettle NewPo = null;
            // RedState "1" marks a sheet already reversed; any other state continues to the
            // voucher checks.
            ConsignSupSettle OldPo = EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.Load(id);

            //判断已红冲标记
            if (OldPo.RedState != "1")
            {
                //验证PI,SI,RI单据是否已红冲
                string vouchers_rt = "";
                foreach (ConsignSupSettleEntry entry in OldPo.Details)
                {
                    if (!string.IsNullOrEmpty(entry.VoucherId))
                    {
                        // Repeats the OnValidate rule: "PI" entries are checked as ReceivingNote
                        // and other prefixes with an empty type.
                        string vid = entry.VoucherId.Substring(0, 2).ToUpper();
                        string sheetTp_rt = "";

                        if (vid == "PI")
                        {
                            sheetTp_rt = "ReceivingNote";
                        }
                        if (DataBiz<SheetBiz>.Proxy.Check_VoucherRedStateFlag(sheetTp_rt, entry.VoucherId))
                        {
                            vouchers_rt = "结算失败:单据[" + entry.VoucherId + "]已被红冲,不能结算.";
                            break;
                        }
                    }
                }
                if (vouchers_rt.Trim().Length > 0)
                {
                    result.Msg = vouchers_rt;
                    return result;
                }

                string vouchers_rt2 = "";
                foreach (ConsignSupSettleSale d in OldPo.Details2)
                {
                    if (!string.IsNullOrEmpty(d.VoucherId))
                    {
                        string vid = d.VoucherId.Substring(0, 2).ToUpper();
                        string sheetTp_rt = "";

                        if (vid == "SI")
                        {
                            sheetTp_rt = "SalesTicket";
                        }
                        else if (vid == "RI")
                        {
                            sheetTp_rt = "SalesTicket";
                        }
                        if (DataBiz<SheetBiz>.Proxy.Check_VoucherRedStateFlag(sheetTp_rt, d.VoucherId))
                        {
                            vouchers_rt2 = "结算失败:单据[" + d.VoucherId + "]已被红冲,不能结算.";
                        }
                    }
                }

                if (vouchers_rt2.Trim().Length > 0)
                {
                    result.Msg = vouchers_rt2;
                    return result;
                }


                //红冲业务
                NewPo = CopyEntity(OldPo, true);
                // The negated copy is inserted before Approve receives the original id together
                // with both the copy and the original.
                EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.Insert(NewPo);

                EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>.Proxy.Approve(id, Sess.User.ID, Sess.User.OperBranchId, NewPo, OldPo);
                // The message names the number of the newly created red sheet.
                result.Msg = "红冲成功,产生红冲单据[" + NewPo.Id + "])";
            }
            else
            {
                // A second reversal of the same sheet is refused with Status 0.
                result.Msg = "此单已被红冲,不能多次红冲！";
                return result;
            }

            result.Status = 1;
            return result;

        }


        /// <summary>
        /// 基于其它单据的数据生成新单
        /// </summary>
        /// <param name="src"></param>
        /// <param name="isRedFlag"></param>
        /// <returns></returns>
        private ConsignSupSettle CopyEntity(ConsignSupSettle src, bool isRedFlag)
        {
            // When the source is itself a red sheet (RedState "2"), non-red copies clear the memos
            // instead of carrying them over.
            bool copymemo = (src.RedState == "2");

            // The copy always gets a fresh "NS" number, session operator stamps and ApproveFlag
            // false; for a red copy the amounts are negated, RedState becomes "2" and RedSheetId
            // points back to the source.
            ConsignSupSettle target = new ConsignSupSettle()
            {
                Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("NS", Sess.User.OrganNo),
                Type = src.Type,
                SupplierId = src.SupplierId,
                SheetAmt = (isRedFlag == true) ? -src.SheetAmt : src.SheetAmt,
                SettleDate = src.SettleDate,
                OperId = Sess.User.ID,
                OperDate = System.DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveOper = src.ApproveOper,
                ApproveDate = src.ApproveDate,
                ApproveFlag = false,
                StageId = src.StageId,
                SheetPayAmt = (isRedFlag == true) ? -src.SheetPayAmt : src.SheetPayAmt,
                PayWay = src.PayWay,
                RedState = (isRedFlag == true) ? "2" : "0",
                RedSheetId = (isRedFlag == true) ? src.Id : null,
                Memo = (isRedFlag == true) ? "红冲单" : (copymemo == true ? "" : src.Memo),
            };

            foreach (ConsignSupSettleEntry se in src.Details)
            {
                // For a red copy only PayQty and PayAmt change sign, e.g. PayAmt 12.5 becomes
                // -12.5; ActualQty, PaidQty, PaidAmt and SaleQty keep their values, and each memo
                // names the reversed sheet.
                ConsignSupSettleEntry de = new ConsignSupSettleEntry()
                {
                    SheetId = target.Id,
                    VoucherId = se.VoucherId,
                    RPFlag = se.RPFlag,
                    ItemId = se.ItemId,
                    Barcode = se.Barcode,
                    ActualQty = se.ActualQty,
                    ActualPrice = se.ActualPrice,
                    PaidQty = se.PaidQty,
                    PaidAmt = se.PaidAmt,
                    SaleQty = se.SaleQty,
                    PayQty = (isRedFlag == true) ? -se.PayQty : se.PayQty,
                    PayAmt = (isRedFlag == true) ? -se.PayAmt : se.PayAmt,
                    Memo = (isRedFlag == true) ? "红冲单(被红冲单据编号[" + src.Id + "])" : (copymemo == true ? "" : se.Memo),
                };
                target.Details.Add(de);
            }

            foreach(ConsignSupSettleSale se in src.Details2)
            {
                // Sales rows are copied with their quantities unchanged and only relinked to the
                // new sheet Id.
                ConsignSupSettleSale de = new ConsignSupSettleSale()
                {
                    ItemId = se.ItemId,
                    Barcode = se.Barcode,
                    BranchId = se.BranchId,
                    VoucherId = se.VoucherId,
                    SheetId = target.Id,
                    VoucherDate = se.VoucherDate,
                    ActualQty = se.ActualQty,
                    UnitFactor = se.UnitFactor
                };
                target.Details2.Add(de);
            }

            // The returned sheet has not been stored yet; OnReverse inserts it.
            return target;
        }
    }
}
