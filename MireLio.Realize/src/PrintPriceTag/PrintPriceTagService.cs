/*
 * Serves price-tag data, database test calls and scale data as streams or short status strings,
 * mostly by forwarding arguments to BaseInfoServ. GetPriceTagItemListByParame chooses between two
 * BaseInfoServ queries based on the tag flag. The scale operations fetch a DataTable of fresh
 * items and pass it to SendScaleStream. SendScaleStream maps each row to a SendScaleEntity with
 * truncated fields and a price picked by the Fresh_SendScales_SpecialPrice setting, then
 * serializes the list to XML and returns it encoded as GB2312. DecryptConnString replaces each
 * braced token in a connection string with its decrypted text.
 */
using MireLio.BLL.Shop;
using MireLio.BLL.Sys;
using MireLio.Contract.IPrintPriceTag;
using ElleRio.BaseInfo;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

namespace MireLio.Realize.PrintPriceTag
{
    // 注意: 如果更改此处的类名“PrintPriceTagService”，也必须更新 Web.config 中对“PrintPriceTagService”的引用。
    /// <summary>
    /// 打印商品条码服务
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class PrintPriceTagService : IPrintPriceTagService
    {
        /// <summary>
        /// 获取条码类型
        /// </summary>
        /// <returns></returns>
        public Stream PriceTagDataType()
        {
            return BaseInfoServ.PriceTagDataType();
        }
        /// <summary>
        /// 根据条件获取条码商品信息
        /// </summary>
        /// <param name="specFlag">条码类型</param>
        /// <param name="SpecDate">日期</param>
        /// <returns>DataTable</returns>
        public Stream GetPriceTagItemListByParame(string operId, string branchId, string specFlag, string SpecDate)
        {
            // Double quotes are stripped from operId and branchId, so a value sent with
            // surrounding quotes reaches the query bare.
            operId = operId.Replace("\"", ""); branchId = branchId.Replace("\"", "");
            // Flag "0", and the letters C, B, S and F in either case, go to
            // GetPriceTagItemListALL; every other flag goes to GetBarcodeItemListByParame. A null
            // specFlag throws at ToUpper.
            if (specFlag == "0" || specFlag.ToUpper() == "C" || specFlag.ToUpper() == "B" || specFlag.ToUpper() == "S" || specFlag.ToUpper() == "F")
            {
                return BaseInfoServ.GetPriceTagItemListALL(operId, branchId, specFlag, SpecDate);
            }
            else
            {
                return BaseInfoServ.GetBarcodeItemListByParame(operId, branchId, specFlag, SpecDate);
            }
        }
        /// <summary>
        /// 根据条件获取条码商品信息
        /// </summary>
        /// <param name="specFlag">条码类型</param>
        /// <returns>DataTable</returns>
        public Stream GetPriceTagItemCBS(string specFlag)
        {
            return BaseInfoServ.GetPriceTagItemCBS(specFlag);
        }
        #region 连接数据库测试[1获取连接基础参数，2.测试连接数据库]
        /// <summary>
        /// 测试连接数据库
        /// </summary>
        /// <param name="Pwd"></param>
        /// <returns></returns>
        public string TestConn(string Pwd)
        {
            // Compares Pwd with the stored password of the fixed operator 9001 and answers with
            // the string "1" on a match or "0" otherwise.
            string RtnPwd = BaseInfoServ.Login("9001");
            if (Pwd == RtnPwd)
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }
        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public string ExecSql(string sql)
        {
            // "1" is returned whenever Exec completes without throwing; an exception from Exec
            // goes to the caller.
            BaseInfoServ.Exec(sql);
            return "1";
        }
        /// <summary>
        /// 执行SQL语句（从流中读取）
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public string ExecSqlP(Stream stream)
        {
            StreamReader sr = new StreamReader(stream);
            string sql = sr.ReadToEnd();
            // Disposing the reader also closes the incoming stream, so the stream cannot be read
            // again afterwards.
            sr.Dispose();
            BaseInfoServ.Exec(sql);
            return "1";
        }
        public static string DecryptConnString(string connStr)
        {
            // Null or empty input returns an empty string without running the regex.
            if (string.IsNullOrEmpty(connStr))
                return "";
            // The non-greedy pattern matches a brace, non-whitespace characters and the nearest
            // closing brace, so "a{x}b{y}" gives two separate matches.
            Regex regex = new Regex(@"{[\S]*?}");
            connStr = regex.Replace(connStr, delegate(Match m)
            {
                // The braces are cut off (start at 1, length minus 2), and only the inner text is
                // decrypted; text outside braces is kept as it is.
                return Quanerel.Core.StreamUtil.Decrypt(m.Value.Substring(1, m.Value.Length - 2), "YOUR_KEY");
            });
            return connStr;
        }
        /// <summary>
        /// 导入商品信息
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public Stream ImportItemInfo(Stream stream)
        {
            StreamReader sr = new StreamReader(stream);
            string ItemList = sr.ReadToEnd();
            sr.Dispose();
            // The whole body is read as one string and forwarded unchanged.
            return BaseInfoServ.ImportItemInfo(ItemList);
        }
        #endregion

        #region 送磅秤相关功能
        /// <summary>
        /// 获取要推送磅秤提交内容（By Type)
        /// </summary>
        /// <param name="BarCode"></param>
        /// <param name="Type"></param>
        /// <returns></returns>
        public Stream GetFreshItemInfoByType(string BranchId, string ItemClsId, string SupplierId, string BarCode, string Type)
        {
            DataTable dt = new DataTable();
            // Any Type containing "SheetNo" anywhere treats BarCode as a sheet number and drops
            // the class, supplier and Type filters.
            if (Type.Contains("SheetNo"))
            {
                dt = BaseInfoServ.GetFreshItemInfoBySheet(BarCode, BranchId);
            }
            else
            {
                dt = BaseInfoServ.GetFreshItemInfo(BranchId, ItemClsId, SupplierId, BarCode, Type);
            }
            // Both branches feed the same row mapping, so each query must return every column that
            // SendScaleStream reads.
            return SendScaleStream(dt);
        }
        /// <summary>
        /// 获取要推送磅秤提交内容
        /// </summary>
        /// <param name="BarCode"></param>
        /// <returns></returns>
        public Stream GetFreshItemInfo(string BranchId, string ItemClsId, string SupplierId, string BarCode)
        {
            // Calls the four-argument GetFreshItemInfo, which takes no Type filter.
            DataTable dt = BaseInfoServ.GetFreshItemInfo(BranchId, ItemClsId, SupplierId, BarCode);
            return SendScaleStream(dt);
        }
        /// <summary>
        /// 推送磅
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public Stream SendScaleStream(DataTable dt)
        {
            // Read once per call; only the exact value "1" selects the promotion price for every
            // row.
            string FreshSpecialPrice = SysSettingServ.GetValueById("Fresh_SendScales_SpecialPrice");
            List<SendScaleEntity> SendList = new List<SendScaleEntity>();
            // The counter gives flow_id a 1-based sequence in row order.
            int i = 0;
            foreach (DataRow dr in dt.Rows)
            {
                SendScaleEntity SM = new SendScaleEntity();
                string ItemScaleCode = dr["ItemScaleCode"].ToString().Trim();
                string ItemId = dr["ItemId"].ToString().Trim();
                string Barcode = dr["Barcode"].ToString().Trim();
                string Name = dr["Name"].ToString().Trim();
                string SubName = dr["SubName"].ToString().Trim();
                string ShelfLife = dr["ShelfLife"].ToString().Trim();
                string UnitName = dr["UnitName"].ToString().Trim();
                // The price columns must hold text that Convert.ToDecimal can parse; DBNull turns
                // into an empty string and makes the call throw.
                decimal Retailprice = Convert.ToDecimal(dr["Retailprice"].ToString().Trim());
                decimal PromotionPrice = Convert.ToDecimal(dr["PromotionPrice"].ToString().Trim());
                decimal ItemPrice = 0;
                string ValuationFlag = dr["ValuationFlag"].ToString().Trim();
                string ItemClsId = dr["ItemClsId"].ToString().Trim();
                string ItemclsName = dr["ItemclsName"].ToString().Trim();
                string SupplierId = dr["SupplierId"].ToString().Trim();
                string SupplierName = dr["SupplierName"].ToString().Trim();
                i++;
                SM.flow_id = i;
                SM.partno = "";
                // Fields are cut to fixed lengths of 60, 60, 40, 13 and 10 characters; for
                // example, a 15-digit Barcode keeps its first 13 digits.
                SM.id = ItemScaleCode.Length > 60 ? ItemScaleCode.Substring(0, 60) : ItemScaleCode.ToString();
                SM.item_no = ItemId.Length > 60 ? ItemId.Substring(0, 60) : ItemId.ToString();
                SM.item_name = Name.Length > 40 ? Name.Substring(0, 40) : Name.ToString();
                SM.item_subno = Barcode.Length > 13 ? Barcode.Substring(0, 13) : Barcode.ToString();
                SM.item_subname = SubName.Length > 10 ? SubName.Substring(0, 10) : SubName.ToString();
                if (FreshSpecialPrice == "1")
                {
                    ItemPrice = PromotionPrice;
                }
                else
                {
                    ItemPrice = Retailprice;
                }
                SM.sale_price = ItemPrice;
                // base_price is always 0, and spec_price repeats the chosen sale price.
                SM.base_price = 0;
                SM.spec_price = ItemPrice;
                // Only the exact value "1" takes the weighed branch; any other value, including
                // empty, takes the counted branch, and flag2 keeps the raw value.
                if (ValuationFlag == "1")
                {
                    SM.weighing = "1";   //称重商品
                    SM.unit = "4";       //kg  磅秤任务表 unit_dsc  单位：0-把，1-包，2-袋，3-盒，4-公斤，5-盘，6-千克，7-条，8-只，9-个，10-支，11-份，12-件，13-个
                }
                else
                {
                    SM.weighing = "0";   //计数
                    SM.unit = "9";       //个
                }
                SM.bartype = "";
                SM.tare = "";
                SM.packtype = "";
                SM.packweight = "0";
                SM.packerror = "0";
                SM.sup_no = SupplierId;
                SM.sup_name = SupplierName;
                SM.item_clsno = ItemClsId;
                SM.item_clsname = ItemclsName.ToString().Length > 10 ? ItemclsName.ToString().Substring(0, 10) : ItemclsName.ToString();
                SM.other1 = "";
                SM.other2 = "";
                SM.other3 = "";
                SM.flag2 = ValuationFlag;
                // An empty shelf life is sent as "0" days.
                SM.valid_days = ShelfLife.Length > 0 ? ShelfLife.ToString() : "0";
                SM.unit_no = UnitName.ToString().Length > 0 ? UnitName.ToString() : "";
                SM.auto_flag = "1";
                SendList.Add(SM);
            }
            string xml = "";
            // Serialization is skipped for an empty table, which leaves xml empty.
            if (SendList.Count > 0)
            {
                Type type = SendList.GetType();
                // Remove default namespaces from xml file
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces(new XmlQualifiedName[] { XmlQualifiedName.Empty });
                XmlSerializer serializer = new XmlSerializer(type);
                XmlWriterSettings setting = new XmlWriterSettings();
                // The writer's own declaration is omitted because a GB2312 declaration is
                // prepended below; the final bytes come from the GB2312 encoding at the end.
                setting.OmitXmlDeclaration = true;
                setting.Encoding = Encoding.UTF8;

                // 此处流指定为UTF-8. 
                using (StringWriter sw = new StringWriter())
                {
                    using (XmlWriter writer = XmlWriter.Create(sw, setting))
                    {
                        serializer.Serialize(writer, SendList, ns);
                        xml = sw.ToString();
                    }
                }
            }
            // The declaration is prepended by hand, and for an empty list an empty
            // ArrayOfSendScaleEntity element is appended, so an empty table still yields a root
            // element.
            string Info = "<?xml version=\"1.0\" encoding=\"GB2312\"?>" + xml;
            if (xml == "")
            {
                Info = Info + "<ArrayOfSendScaleEntity></ArrayOfSendScaleEntity>";
            }
            // The MemoryStream holds the text as GB2312 bytes, matching the prepended declaration.
            return new MemoryStream(Encoding.GetEncoding("GB2312").GetBytes(Info));
        }
        #endregion

        /// <summary>
        /// 获取商品属性列表
        /// </summary>
        /// <param name="flag">类型1获取商品属性；2故事导航;3去引子自提生鲜设置中获取故事导航</param>
        /// <returns></returns>
        public Stream GetItemAttributeList(string flag)
        {
            // flag is forwarded unchanged.
            return BaseInfoServ.GetItemAttributeList(flag);
        }

        /// <summary>
        /// 获取日结时间
        /// </summary>
        /// <param name="ls_now">查询时间</param>
        /// <param name="ls_LastBalanceDatetime">日结时间点</param>
        /// <param name="BranchNo">连锁编号</param>
        /// <returns></returns>
        public Stream GetllBalanceDate(string ls_now, string ls_LastBalanceDatetime, string BranchNo)
        {
            // All three values are forwarded unchanged, in the order received.
            return BaseInfoServ.GetllBalanceDate(ls_now, ls_LastBalanceDatetime, BranchNo);
        }

    }
}
