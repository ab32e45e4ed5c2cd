/*
 * A generic Web API controller base for item editing pages, with endpoints that check and look up
 * barcodes, issue serial barcodes for graded and fresh items, derive short names, approve flag
 * changes and delete item barcode or packaging rows. IshasBarcode can validate an EAN-13 check
 * digit. For 13-digit codes starting with "69" it also queries a remote barcode service through
 * GetInfoByCloudBarcode, which wraps the reply in an Item root and parses it with DeserializeXML.
 * UploadCloudBarcode copies an Item's fields through ReturnUrlValue and sends them as URL path
 * segments via UploadCloudBarcodeAction. Endpoints answer with anonymous objects or an ObjResult,
 * where Status 1 means success and Status 0 carries a message.
 */
using GalvaVio.Web;
using BelneFen;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Base;
using PelmeRa.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.Http;
using System.Xml;
using System.Xml.Serialization;
using ZalvoRa.Core;

namespace PelmeRa.Web.Controllers.Base
{
    using Stock = PelmeRa.Model.Stock;
    /// <summary>
    /// Declares no fields. Each endpoint works only from its argument, the session's user and
    /// organization, and business-layer proxies, so calls do not depend on one another's order.
    /// </summary>
    public class BaseItemController<T> : PelmeRa.Web.Controllers.Page.ListPageController<T> where T : LanteTec.Model.Entity
    {
        /// <summary>
        /// Returns Result false with Msg "2" for a wrong length or "3" for a check-digit mismatch.
        /// Otherwise it returns the cloud-supplied item fields (empty when no lookup ran), whether
        /// the barcode already exists, and the isReapeat setting flag.
        /// </summary>
        [HttpPost]
        public dynamic IshasBarcode(dynamic obj)
        {
            string itemId = obj.Id;
            string barcode = obj.Barcode;
            string valuationFlag = obj.ValuationFlag;
            if (valuationFlag == "0")   //散装条码
            {
                // A missing setting record counts as off, so check-digit validation runs only when
                // ValuationFlag is "0" and this setting's value is "1".
                var setting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_BarcodeVerify", Sess.User.OrganNo);
                string barcodeValidate = setting != null && setting.Value == "1" ? "1" : "0";
                if (barcodeValidate == "1")
                {
                    // The length is tested on the untrimmed barcode while the digits come from the
                    // trimmed one. A non-digit character makes Int32.Parse throw, and that happens
                    // outside the try block below.
                    if (barcode.Length != 13)
                    {
                        return new { Result = false, Msg = "2" };   //提示长度不是13位
                    }
                    char[] arry = barcode.Trim().ToCharArray();
                    int iTotal1 = 0;
                    int iTotal2 = 0;
                    //计算总和
                    for (int i = 0; i < arry.Length - 1; i++)
                    {
                        if (i % 2 == 0)
                        {
                            iTotal1 = iTotal1 + Int32.Parse(arry[i].ToString());
                        }
                        else
                        {
                            iTotal2 = iTotal2 + Int32.Parse(arry[i].ToString());
                        }
                    }
                    // Applies EAN-13 weighting, where odd-index digits weigh 3. For 4006381333931
                    // the even-index digits sum to 20 and the odd-index digits sum to 23, so
                    // iTotal = 23*3 + 20 = 89 and the check digit is (10 - 9) % 10 = 1, which
                    // matches the last digit.
                    int iTotal = iTotal2 * 3 + iTotal1;
                    //算出校验位
                    int result = (10 - (iTotal % 10)) % 10;
                    if (result != Int32.Parse(arry[12].ToString()))
                    {
                        return new { Result = false, Msg = "3" };   //提示校验位不是吻合
                    }
                }
            }
            SysSetting sysSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_Barcode", Sess.User.OrganNo);
            // isReapeat is "1" only when the setting exists and its value is not "0".
            string isReapeat = sysSetting == null || sysSetting.Value == "0" ? "0" : "1";

            string Name1 = "";       //本公司商品名称
            string Brand1 = "";      //本公司商品品牌
            string HierarchyCode1 = "";  //本公司商品级次编码
            string Place1 = "";      //本公司商品产地
            string Spec1 = "";       //本公司商品规格
            string UnitName1 = "";   //本公司商品单位名称
            string UnitId1 = "";     //本公司商品单位编号

            bool isStart = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("EnableCloudBarcode", Sess.User.OrganNo).Value == "1";

            var barcodeExists = false;
            try
            {
                // Only 13-digit barcodes with prefix "69" are sent to the cloud service, and only
                // when EnableCloudBarcode is "1".
                if (barcode.Length == 13 && barcode.Substring(0, 2) == "69" && isStart)
                {
                    // The MD5 of the barcode plus a fixed suffix, cut to at most 32 characters,
                    // goes into the request as the hashCode segment. UploadCloudBarcodeAction
                    // builds its hash the same way.
                    var barcodeHash = StreamUtil.MD5(barcode + "YOUR_BARCODE_SALT");
                    if (barcodeHash.Length > 32)
                    {
                        barcodeHash = barcodeHash.Substring(0, 32);
                    }
                    string url = "http://barcode.example/Service1.svc/GetBarcodeInfo/barcode=" + barcode + "/hashCode=" + barcodeHash;
                    var returnValue = GetInfoByCloudBarcode(url);
                    // Maps the cloud unit name to a local unit. The first matching row supplies
                    // both the Id and the Name, and no match leaves both empty.
                    DataTable dt = EntityBiz<UnitBiz, Unit>.Proxy.GetUnitInfo(returnValue.Unit);
                    Name1 = returnValue.Name;
                    Brand1 = returnValue.Manufacturer;
                    HierarchyCode1 = "";
                    Place1 = returnValue.ProductPlace;
                    Spec1 = returnValue.Spec;
                    if (dt.Rows.Count > 0)
                    {
                        returnValue.UnitId = dt.Rows[0]["Id"].ToString().Trim();
                        returnValue.Unit = dt.Rows[0]["Name"].ToString().Trim();
                    }
                    else
                    {
                        returnValue.UnitId = "";
                        returnValue.Unit = "";
                    }
                    UnitName1 = returnValue.Unit;
                    UnitId1 = returnValue.UnitId;
                }

                // An empty or null itemId is passed as "". This check runs after the cloud lookup,
                // so any failure there skips it and control goes to the catch block.
                barcodeExists = EntityBiz<ItemBiz, Item>.Proxy.IsExistItemBarcode(string.IsNullOrEmpty(itemId) ? "" : itemId, barcode);//一品多码
            }
            catch (Exception ex)
            {
                // After logging, the existence check is retried only for 13-digit "69" barcodes,
                // this time passing itemId without the "" substitution. Cloud fields assigned
                // before the failure are still returned.
                BelneFen.LogRecorder.AddEventRec("云条码", ex.ToString());
                if (barcode.Length == 13 && barcode.Substring(0, 2) == "69")
                {
                    barcodeExists = EntityBiz<ItemBiz, Item>.Proxy.IsExistItemBarcode(itemId, barcode);
                }
            }
            return new { Name = Name1, Brand = Brand1, HierarchyCode = HierarchyCode1, Place = Place1, Spec = Spec1, UnitName = UnitName1, UnitId = UnitId1, isBarcode = barcodeExists, isReapeat = isReapeat };
        }

        /// <summary>
        /// Sends a GET with a 5-second timeout and no keep-alive. A non-OK status gives an empty
        /// BarcodeReturnInfo. Any exception, including a reply shorter than 10 characters failing
        /// at Substring, is logged and rethrown to IshasBarcode's catch.
        /// </summary>
        private PelmeRa.Model.BaseInfo.BarcodeReturnInfo GetInfoByCloudBarcode(string URL)
        {
            try
            {
                GC.Collect();
                HttpWebRequest Hwrequest = WebRequest.Create(URL) as HttpWebRequest;
                Hwrequest.Method = "Get";
                Hwrequest.Timeout = 5000;
                Hwrequest.KeepAlive = false;
                Hwrequest.Credentials = CredentialCache.DefaultCredentials;
                // This writes a process-wide static, so every call resets the outgoing connection
                // limit for all requests the application makes.
                ServicePointManager.DefaultConnectionLimit = 50;
                HttpWebResponse webResponse = Hwrequest.GetResponse() as HttpWebResponse;
                string xmlStr = string.Empty;
                if (webResponse.StatusCode == System.Net.HttpStatusCode.OK)//如果HTTP响应状态是OK
                {
                    byte[] bytes;
                    using (Stream stream = webResponse.GetResponseStream())
                    using (MemoryStream ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        bytes = ms.ToArray();
                    }
                    // The reply bytes are decoded as GB2312. DeserializeXML then re-encodes the
                    // resulting string as UTF-8 before parsing.
                    xmlStr = Encoding.GetEncoding("GB2312").GetString(bytes);
                    webResponse.Close();
                    webResponse = null;
                    Hwrequest.Abort();
                    Hwrequest = null;
                    BelneFen.LogRecorder.AddEventRec("云条码-xml", xmlStr);
                    // Treats "xml" in the first 10 characters as a declaration and drops
                    // everything through the first '>'. For example, "<?xml
                    // version=\"1.0\"?><Name>A</Name>" becomes "<Item><Name>A</Name></Item>",
                    // which gives the fragment a single Item root.
                    if (xmlStr.Substring(0, 10).Contains("xml"))
                    {
                        var xmlStr1 = xmlStr.Substring(xmlStr.IndexOf(">") + 1);
                        xmlStr = "<Item>" + xmlStr1 + "</Item>";
                        return DeserializeXML<BarcodeReturnInfo>(xmlStr, "UTF-8");
                    }
                    xmlStr = "<Item>" + xmlStr + "</Item>";
                    return DeserializeXML<BarcodeReturnInfo>(xmlStr, "UTF-8");//反序列化XML
                }
                else
                {
                    return new BarcodeReturnInfo();
                }
            }
            catch (Exception ex)
            {
                LogRecorder.AddEventRec("云条码", ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Serializes with DataContractJsonSerializer into a memory stream. It rewinds the stream
        /// to position 0 before reading the bytes back, because after writing the position sits at
        /// the end. The bytes are decoded as UTF-8.
        /// </summary>
        public static string ObjectToJson(object obj)
        {
            DataContractJsonSerializer json = new DataContractJsonSerializer(obj.GetType());//序列化对象
            MemoryStream stream = new MemoryStream();//创建一个内存流用来存放序列化后的内容
            json.WriteObject(stream, obj);//将序列化之后的Json格式数据写入流中
            byte[] dataBytes = new byte[stream.Length];
            stream.Position = 0;
            stream.Read(dataBytes, 0, (int)stream.Length);
            return Encoding.UTF8.GetString(dataBytes);
        }

        /// <summary>
        /// This method's own type parameter T hides the class's T. DTD processing is prohibited and
        /// no resolver is set, so a DOCTYPE in the input raises an XmlException. The encoding name
        /// must be one Encoding.GetEncoding recognises.
        /// </summary>
        public static T DeserializeXML<T>(string xml, string encoding = "UTF-8") where T : new()
        {
            T result = new T();
            using (Stream stream = new MemoryStream(Encoding.GetEncoding(encoding).GetBytes(xml)))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    result = (T)serializer.Deserialize(reader);
                }
            }
            return result;
        }

        /// <summary>
        /// 上传条形码(根据Item的barcode)
        /// </summary>
        /// <param name="obj"></param>
        public void UploadCloudBarcode(dynamic obj)
        {
            // Arguments that are not an Item return silently. Every exception, including a failed
            // upload, is logged and swallowed, and the reply string from UploadCloudBarcodeAction
            // is discarded.
            try
            {
                Item model = obj as Item;
                if (model == null)
                    return;
                Item model1 = new Item();
                model1.Name = ReturnUrlValue(ZalvoRa.Core.BaseUtil.VarToStr(model.Name));
                // The copy's UnitId carries the decoded unit name rather than an id, and it is
                // sent as the Unit segment.
                model1.UnitId = ReturnUrlValue(ZalvoRa.Core.BaseUtil.DecodeValueAsStr(model.UnitName));
                model1.Size = ReturnUrlValue(ZalvoRa.Core.BaseUtil.VarToStr(model.Size));
                model1.ProductPlace = ReturnUrlValue(ZalvoRa.Core.BaseUtil.VarToStr(model.ProductPlace));
                model1.Barcode = ReturnUrlValue(ZalvoRa.Core.BaseUtil.VarToStr(model.Barcode));
                UploadCloudBarcodeAction(model1);
            }
            catch (Exception ex)
            {
                BelneFen.LogRecorder.AddEventRec("云条码", ex.ToString());
            }
        }

        /// <summary>
        /// 将空的URL参数赋值
        /// </summary>
        /// <param name="value">字符</param>
        /// <returns></returns>
        private string ReturnUrlValue(string value)
        {
            // An empty value becomes the literal "null" so no URL path segment is left blank.
            // Otherwise '*', '%' and '#' are replaced with tokens and the result is trimmed; for
            // example, "12*5%" becomes "12-xh-5-bfh-".
            if (value.Length == 0)
            {
                value = "null";
            }
            else
            {
                value = value.Replace("*", "-xh-").Replace("%", "-bfh-").Replace("#", "-jh-").Trim();
            }
            return value;
        }

        private string UploadCloudBarcodeAction(Item item)
        {
            String Code = StreamUtil.MD5(item.Barcode + "YOUR_BARCODE_SALT");
            if (Code.Length > 32)
            {
                Code = Code.Substring(0, 32);
            }
            // Name, unit, spec and place are escaped with Uri.EscapeDataString after
            // ReturnUrlValue's substitutions, but the barcode is inserted as it stands.
            string saveUrl = "http://barcode.example/Service1.svc/SaveBarcodeInfo/barcode=" + item.Barcode + "/hashCode=" + Code + "/Name=" + Uri.EscapeDataString(item.Name) + "/Unit=" + Uri.EscapeDataString(item.UnitId) + "/Spec=" + Uri.EscapeDataString(item.Size) + "/ProductPlace=" + Uri.EscapeDataString(item.ProductPlace);
            GC.Collect();
            HttpWebRequest Hwrequest = WebRequest.Create(saveUrl) as HttpWebRequest;
            Hwrequest.Method = "GET";
            Hwrequest.Timeout = 5000;
            Hwrequest.KeepAlive = false;
            Hwrequest.Credentials = CredentialCache.DefaultCredentials;
            ServicePointManager.DefaultConnectionLimit = 50;
            HttpWebResponse webResponse = Hwrequest.GetResponse() as HttpWebResponse;
            string xmlStr = string.Empty;
            // The body is read only for an OK status and is decoded as UTF-8, unlike the GB2312
            // lookup reply. An empty string is returned otherwise.
            if (webResponse.StatusCode == System.Net.HttpStatusCode.OK)//如果HTTP响应状态是OK
            {
                byte[] bytes;
                using (Stream stream = webResponse.GetResponseStream())
                using (MemoryStream ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    bytes = ms.ToArray();
                }
                xmlStr = Encoding.UTF8.GetString(bytes);
            }
            webResponse.Close();
            webResponse = null;
            Hwrequest.Abort();
            Hwrequest = null;
            return xmlStr;
        }

        [HttpPost]
        public dynamic ConvertGradeItemBarcode(dynamic obj)
        {
            // Returns Status 0, IsLock false and a message when GetGradeItemBarcode returns
            // nothing, meaning the serial range is used up.
            ObjResult objresult = new ObjResult { Status = 1, Msg = "" };
            string barcode = "";
            bool IsLock = true;

            if (obj.Barcode != null && obj.Barcode != "")
            {
                barcode = obj.Barcode;
                // A supplied barcode is kept only when it is 5 characters long, ends in "0" and
                // IsExitChildItem returns false. For example, "12340" with no child item is
                // returned unchanged, while "12345" gets a newly generated code.
                if (barcode.Substring(barcode.Length - 1) == "0" && barcode.Length == 5 && !EntityBiz<ItemBiz, Item>.Proxy.IsExitChildItem(barcode))
                {
                    return new { Result = objresult, Barcode = barcode, IsLock = IsLock };
                }
            }
            barcode = EntityBiz<ItemBiz, Item>.Proxy.GetGradeItemBarcode("GetGradeItemBarcode", "").Trim();
            if (string.IsNullOrEmpty(barcode))
            {
                IsLock = false;
                objresult.Msg = "等级商品国际条码已达到自动生成的最大流水号。无法再新建等级商品。";
                objresult.Status = 0;
            }
            return new { Result = objresult, Barcode = barcode, IsLock = IsLock };
        }

        [HttpPost]
        public dynamic ChangeName(dynamic obj)
        {
            ObjResult objresult = new ObjResult { Status = 1, Msg = "" };
            string displayName = obj.Name;
            // The spelled form of the name is cut to 10 characters. The trimmed display name is
            // cut to 20 characters, so a 25-character name keeps its first 20.
            string abbrName = ZalvoRa.Core.ChineseConvertor.GetChineseSpell(ZalvoRa.Core.BaseUtil.VarToStr(displayName));
            if (abbrName.Length > 10)
            {
                abbrName = abbrName.Substring(0, 10);
            }
            string custName = ZalvoRa.Core.BaseUtil.VarToStr(displayName).Trim();
            if (custName.Length > 20)
            {
                custName = custName.Substring(0, 20);
            }
            return new { result = objresult, abbrName = abbrName, custName = custName };
        }

        [HttpPost]
        public dynamic ConvertBarcodeWhenValuationFlagChanged(dynamic obj)
        {
            ObjResult objresult = new ObjResult { Status = 1, Msg = "" };
            string barcode = "";
            // Requests the next serial under the "GetBarcode" key. If none comes back, the
            // caller's own barcode is returned with Status 0 and a message.
            barcode = EntityBiz<ItemBiz, Item>.Proxy.GetGradeItemBarcode("GetBarcode", barcode).Trim();
            if (string.IsNullOrEmpty(barcode))
            {
                barcode = obj.Barcode;
                objresult.Msg = "生鲜商品国际条码已达到自动生成的最大流水号。无法再新建生鲜商品。";
                objresult.Status = 0;
            }
            return new { result = objresult, barcode = barcode };
        }

        /// <summary>
        /// 码尺检查是否变更
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult ChangeServesItemFlag(dynamic param)
        {
            // Status stays 0 only for an existing item (IsNewMode false) that already has sales.
            // New items, and items without sales, get Status 1.
            ObjResult result = new ObjResult { Status = 0 };
            string itemId = param.Id;
            if (!param.IsNewMode && EntityBiz<ItemBiz, Item>.Proxy.IsExistsSales(itemId)) //有销售记录的才检测是否已经产生数据    2015/7/9 产生报表的数据，应该要小于等于零的，但为了保险起见，只要产生了数据，该标记不动用
            {
                result.Msg = "此商品已经产生销售数据，不能修改服务类商品标识。";
                return result;
            }
            result.Status = 1;
            return result;
        }
        /// <summary>
        /// 套餐检查是否变更
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult ComboFlagChanged(dynamic param)
        {
            // Turning the combo flag on needs stock of exactly zero and the item not already a
            // child or substitute in a combo. Turning it off needs CheckComboItem to be false. The
            // first failing check returns its message with Status 0.
            ObjResult result = new ObjResult { Status = 0 };
            string itemId = param.Id;
            if (param.ComboFlag)
            {
                // The comparison is on a double, so any fractional remainder such as 0.001 counts
                // as stock and blocks the change.
                double curStock = EntityBiz<StockBiz, Stock>.Proxy.GetItemStockQty(itemId);
                if (curStock > 0)
                {
                    result.Msg = "套餐商品不管库存，当前商品存在库存，请清理库存后再使用。";
                    return result;
                }
                else if (curStock < 0)
                {
                    result.Msg = "套餐商品不管库存，当前商品库存为负数，请清零库存后再使用。";
                    return result;
                }
                if (EntityBiz<ComboItemBiz, ComboItem>.Proxy.IsComboItem(itemId))
                {
                    result.Msg = "此商品已经是套餐中的子项或替换项,不可设为套餐主商品。";
                    return result;
                }
            }
            else
            {
             bool isCheckComboItem=  EntityBiz<ItemBiz, Item>.Proxy.CheckComboItem(itemId);
             if (isCheckComboItem)
             {
                 result.Msg = "当前商品有设置套餐，请先删除套餐才能取消。";
                 return result;
             }
            }
            result.Status = 1;
            return result;

        }
        /// <summary>
        /// 删除一品多码
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult DeleteItemBarcode(string ids)
        {
            // ids is a list of "itemId,barcode" pairs joined by ';'. An entry without a comma,
            // including the empty one left by a trailing ';', makes Split(',')[1] throw.
            ObjResult result = new ObjResult { Status = 0 };
            if (string.IsNullOrEmpty(ids))
            {
                result.Msg = "参数ids不能为空";
                return result;
            }
            List<string> errMsgs = new List<string>();
            // Each pair is deleted in turn, and then one log entry lists all of them. For example,
            // "A1,690001;A2,690002" deletes both and logs "[A1]690001,[A2]690002".
            foreach (var id in ids.Split(';'))
            {
                var itemId = id.Split(',')[0];
                var barcode = id.Split(',')[1];
                EntityBiz<ItemBarcodeBiz, ItemBarcode>.Proxy.DeleteItemBarcodeByItem(new Item() { Id = itemId, Barcode = barcode });
                errMsgs.Add("[" + itemId + "]" + barcode);
            }
            if (errMsgs.Count > 0)
            {
                Share.Log("批量删除一品多码", "商品: " + string.Join(",", errMsgs));
            }
            result.Status = 1;
            return result;
        }



        /// <summary>
        /// 删除一品多包装
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult DeleteItemBarcodeUnit(string ids)
        {
            // Uses the same "itemId,barcode;…" format and logging as DeleteItemBarcode, but
            // deletes from the multi-packaging table through ItemBarcodeUnitBiz.
            ObjResult result = new ObjResult { Status = 0 };
            if (string.IsNullOrEmpty(ids))
            {
                result.Msg = "参数ids不能为空";
                return result;
            }
            List<string> errMsgs = new List<string>();
            foreach (var id in ids.Split(';'))
            {
                var itemId = id.Split(',')[0];
                var barcode = id.Split(',')[1];
                EntityBiz<ItemBarcodeUnitBiz, PelmeRa.Model.BaseInfo.ItemBarcodeUnit>.Proxy.DeleteItemBarcodeUnitByItem(new Item() { Id = itemId, Barcode = barcode });
                errMsgs.Add("[" + itemId + "]" + barcode);
            }
            if (errMsgs.Count > 0)
            {
                Share.Log("批量删除一品多包装", "商品: " + string.Join(",", errMsgs));
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 商品可供应商删除
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult DeleteItemSup(List<ItemSup> list)
        {
            // An empty list gives Status 0 with a message and any other list gives Status 1. A
            // null list makes Any() throw.
            ObjResult result = new ObjResult { Status = 0 };
            if (!list.Any())
            {
                result.Msg = "删除数据不能为空";
                return result;
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 商品分店供应商删除
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult DeleteItemBranchSup(string ids)
        {
            // An empty or null ids string gives Status 0 with a message, and any other value gives
            // Status 1.
            ObjResult result = new ObjResult { Status = 0 };
            if (string.IsNullOrEmpty(ids))
            {
                result.Msg = "参数ids不能为空";
                return result;
            }
            result.Status = 1;
            return result;
        }

    }
}
