/*
 * Loads, saves and audits per-branch settings for an external item service, and uploads new items
 * to that service. The settings consist of one default row, with BranchId "*", and detail rows
 * keyed by BranchId and POSId. Saving reads the old rows first and logs each difference through
 * InsertLog. It then deletes every row and reinserts the default row and the list inside one
 * transaction. ItemToEVTATIX fetches items newer than each entry's MaxItemFlowId and requests a
 * session id and sign from the remote service. It posts the items in signed batches of ten and
 * advances the stored flow id only when every batch of that entry succeeds.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Retail;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.Retail;
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using System.Transactions;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Retail
{
    public class BranchEvtatixSettingController : SheetPageController<EvtatixBranchSet>
    {
        protected override string GetFuncId()
        {
            return "0412";
        }

        #region 添加修改的代码
        [HttpGet]
        public object getItems()
        {
            // "*" selects the default row, which SaveBranchEvtatixSetting writes with BranchId set
            // to "*".
            DataTable dt = EntityBiz<EvtatixBranchSetBiz, EvtatixBranchSet>.Proxy.GetEvtatixBranchSetData("*");
            EvtatixBranchSet defaultInfo = new EvtatixBranchSet();
            string EvtatixCustKeyMask = "";
            string EvtatixReturnKeyMask = "";
            // With no default row, defaultInfo keeps its constructor values and both masks stay
            // "".
            if (dt.Rows.Count > 0)
            {
                defaultInfo.EvtatixCustID = BaseUtil.VarToStr(dt.Rows[0]["EvtatixCustID"]);
                defaultInfo.EvtatixCustKey = BaseUtil.VarToStr(dt.Rows[0]["EvtatixCustKey"]);
                defaultInfo.EvtatixReturnKey = BaseUtil.VarToStr(dt.Rows[0]["EvtatixReturnKey"]);
                defaultInfo.EvtatixBranchId = BaseUtil.VarToStr(dt.Rows[0]["EvtatixBranchId"]);
                defaultInfo.EvtatixProxyIP = BaseUtil.VarToStr(dt.Rows[0]["EvtatixProxyIP"]);
                defaultInfo.EvtatixProxyPort = BaseUtil.VarToStr(dt.Rows[0]["EvtatixProxyPort"]);
                defaultInfo.EvtatixDefaultType = BaseUtil.VarToStr(dt.Rows[0]["EvtatixDefaultType"]);
                // Any non-zero stored value becomes 1. For example, 2 gives 1 and 0 or an empty
                // value gives 0.
                defaultInfo.EvtatixShowUnCheap = BaseUtil.VarToInt(dt.Rows[0]["EvtatixShowUnCheap"]) == 0 ? 0 : 1;
                defaultInfo.LedgerCardId = BaseUtil.VarToStr(dt.Rows[0]["LedgerCardId"]);
                // A mask only signals whether a key is stored: six bullets when it is set, "" when
                // it is not.
                EvtatixCustKeyMask = string.IsNullOrEmpty(defaultInfo.EvtatixCustKey) ? "" : "●●●●●●";
                EvtatixReturnKeyMask = string.IsNullOrEmpty(defaultInfo.EvtatixReturnKey) ? "" : "●●●●●●";
            }

            // This also applies when the default row exists but its type column is empty.
            defaultInfo.EvtatixDefaultType = string.IsNullOrEmpty(defaultInfo.EvtatixDefaultType) ? "0" : defaultInfo.EvtatixDefaultType; //若查不到值，则默认值设置为“显示全部”

            // dt is reused here for the detail rows, which are returned unchanged in list.
            dt = EntityBiz<EvtatixBranchSetBiz, EvtatixBranchSet>.Proxy.GetEvtatixBranchSetDataList();

            return new
            {
                defaultParm = defaultInfo,
                list = dt,
                EvtatixCustKeyMask = EvtatixCustKeyMask,
                EvtatixReturnKeyMask = EvtatixReturnKeyMask
            };
        }
        /// <summary>
        /// Returns Status 0 with a message when validation fails and Status 1 after the rows are
        /// rewritten. The audit log is written before the table changes, so it records the values
        /// being replaced.
        /// </summary>
        [HttpPost]
        public ObjResult SaveBranchEvtatixSetting(data data)
        {
            int result = 0;
            EvtatixBranchSet defaultParm = data.defaultParm;
            List<EvtatixBranchSet> list = data.list;
            ObjResult response = new ObjResult() { Status = 0, Msg = "" };
            // Groups rows by the (BranchId, POSId) pair and takes the first pair that occurs more
            // than once. For example, rows "01"/"1" and "01"/"1" are rejected, while "01"/"1" and
            // "01"/"2" pass. FirstOrDefault yields null when no pair repeats.
            var repeat = list.GroupBy(x => new { x.BranchId, x.POSId }).Where(g => g.Count() > 1).Select(y => y.Key).FirstOrDefault();
            if (repeat != null)
            {
                response.Status = 0;
                response.Msg = "门店编号：" + repeat.BranchId + "，POS机号：" + repeat.POSId + "不能重复";
                return response;
            }
            // Every detail row needs an EvtatixBranchId. This check runs only after the duplicate
            // check has passed.
            if (list.Where(w => BaseUtil.VarToStr(w.EvtatixBranchId) == "").Count() > 0)
            {
                response.Status = 0;
                response.Msg = "门店编号不能为空";
                return response;
            }

            // The old rows must be read before the delete inside the transaction. Logging after it
            // would compare against an empty table and report every row as new.
            DataTable olddefaultInfo = EntityBiz<EvtatixBranchSetBiz, EvtatixBranchSet>.Proxy.GetEvtatixBranchSetData("*");
            DataRow olddefaultrow = olddefaultInfo != null && olddefaultInfo.Rows.Count > 0 ? olddefaultInfo.Rows[0] : null;
            RecordingDefaultParmLog(defaultParm, olddefaultrow);

            DataTable olddetailInfol = EntityBiz<EvtatixBranchSetBiz, EvtatixBranchSet>.Proxy.GetEvtatixBranchSetDataList();
            RecordingDetailLog(list, olddetailInfol);

            // If an insert throws, the clearing and the rows written before it are rolled back.
            using (var scope = new TransactionScope())
            {
            // The default row is removed as well, so any branch row left out of list is gone after
            // the save.
            EntityBiz<EvtatixBranchSetBiz, EvtatixBranchSet>.Proxy.DeleteEvtatixBranchSet(); //清空表里的原有数据
            defaultParm.BranchId = "*";//“*”为默认设置
            // A new GUID is assigned on every save, so earlier values are not kept.
            defaultParm.UniquenessStr = Guid.NewGuid().ToString();


            EntityBiz<EvtatixBranchSetBiz, EvtatixBranchSet>.Proxy.Insert(defaultParm); //保存默认设置数据
            // result counts the rows written, including the default row.
            result++;

            foreach (EvtatixBranchSet row in list)
            {
                result++;
                row.UniquenessStr = Guid.NewGuid().ToString();
                EntityBiz<EvtatixBranchSetBiz, EvtatixBranchSet>.Proxy.Insert(row);//保存详细信息
            }
            scope.Complete();
            }


            if (result > 0)
                response.Msg = "保存成功";
            else
                response.Msg = "没有相关信息修改";

            response.Status = 1;
            return response;
        }

        /// <summary>
        /// Any non-empty value maps to the same fixed six-bullet string, so its length is hidden
        /// too. Null or empty maps to "".
        /// </summary>
        private static string MaskSecret(string value)
        {
            return string.IsNullOrEmpty(value) ? "" : "●●●●●●";
        }

        /// <summary>
        /// Serializes an object, or each object in an array, with EvtatixCustKey and EvtatixReturnKey
        /// replaced by their mask. A JSON null becomes "". Other token types are written unchanged.
        /// </summary>
        private static string SerializeForLog(object value)
        {
            JToken token = JToken.FromObject(value);
            List<JObject> objects = new List<JObject>();
            // Children<JObject> skips array elements that are not objects. Those elements are
            // written out unmasked as they were.
            if (token is JArray)
                objects.AddRange(token.Children<JObject>());
            else if (token is JObject)
                objects.Add((JObject)token);
            foreach (JObject obj in objects)
            {
                foreach (string name in new[] { "EvtatixCustKey", "EvtatixReturnKey" })
                {
                    JToken v = obj[name];
                    // Only properties that are present are replaced. A missing name is not added.
                    if (v != null)
                        obj[name] = MaskSecret(v.Type == JTokenType.Null ? null : v.ToString());
                }
            }
            // Formatting.None gives single-line JSON, which fits one log description.
            return token.ToString(Formatting.None);
        }

        /// <summary>
        /// With no old default row, writes one "new" entry holding the whole masked object.
        /// Otherwise writes one entry per field whose old and new strings differ. Both key fields
        /// pass through MaskSecret, so the log shows only whether each key is set.
        /// </summary>
        private void RecordingDefaultParmLog(EvtatixBranchSet newdefaultParm, DataRow oldrow)
        {
            if (oldrow == null)
            {
                InsertLog("默认设置", string.Format("新增默认设置：{0}", SerializeForLog(newdefaultParm)));
                return;
            }
            string oldEvtatixCustID = BaseUtil.VarToStr(oldrow["EvtatixCustID"]);
            if (oldEvtatixCustID != newdefaultParm.EvtatixCustID)
            {
                InsertLog("默认设置", string.Format("修改享钱品牌编码：原值：{0}，新值：{1}", oldEvtatixCustID, newdefaultParm.EvtatixCustID));
            }
            string oldEvtatixCustKey = BaseUtil.VarToStr(oldrow["EvtatixCustKey"]);
            if (oldEvtatixCustKey != newdefaultParm.EvtatixCustKey)
            {
                InsertLog("默认设置", string.Format("修改商户密钥：原值：{0}，新值：{1}", MaskSecret(oldEvtatixCustKey), MaskSecret(newdefaultParm.EvtatixCustKey)));
            }
            string oldEvtatixReturnKey = BaseUtil.VarToStr(oldrow["EvtatixReturnKey"]);
            if (oldEvtatixReturnKey != newdefaultParm.EvtatixReturnKey)
            {
                InsertLog("默认设置", string.Format("修改退款密码：原值：{0}，新值：{1}", MaskSecret(oldEvtatixReturnKey), MaskSecret(newdefaultParm.EvtatixReturnKey)));
            }
            string oldEvtatixCustBranchId = BaseUtil.VarToStr(oldrow["EvtatixCustBranchId"]);
            if (oldEvtatixCustBranchId != newdefaultParm.EvtatixCustBranchId)
            {
                InsertLog("默认设置", string.Format("享钱分店编码：原值：{0}，新值：{1}", oldEvtatixCustBranchId, newdefaultParm.EvtatixCustBranchId));
            }
            string oldEvtatixBranchId = BaseUtil.VarToStr(oldrow["EvtatixBranchId"]);
            if (oldEvtatixBranchId != newdefaultParm.EvtatixBranchId)
            {
                InsertLog("默认设置", string.Format("修改门店编号：原值：{0}，新值：{1}", oldEvtatixBranchId, newdefaultParm.EvtatixBranchId));
            }
            string oldEvtatixDefaultType = BaseUtil.VarToStr(oldrow["EvtatixDefaultType"]);
            if (oldEvtatixDefaultType != newdefaultParm.EvtatixDefaultType)
            {
                InsertLog("默认设置", string.Format("修改默认支付类型：原值：{0}，新值：{1}", oldEvtatixDefaultType, newdefaultParm.EvtatixDefaultType));
            }
            // The old flag reads as 1 only when the stored text is exactly "1". Anything else,
            // including DBNull, reads as 0.
            int oldShowUnCheap = oldrow["EvtatixShowUnCheap"].ToString() == "1" ? 1 : 0;
            if (oldShowUnCheap != newdefaultParm.EvtatixShowUnCheap)
            {
                InsertLog("默认设置", string.Format("修改显示不优惠：原值：{0}，新值：{1}", oldShowUnCheap.ToString(), newdefaultParm.EvtatixShowUnCheap.ToString()));
            }
        }

        /// <summary>
        /// With no old rows, logs the whole new list as one entry. Otherwise it logs old branches
        /// that are missing from the list, branches that are new, and per-field changes for
        /// branches present in both.
        /// </summary>
        private void RecordingDetailLog(List<EvtatixBranchSet> list, DataTable table)
        {
            //新增
            if (table == null || table.Rows.Count == 0)
            {
                InsertLog("明细设置", string.Format("新增明细：{0}", SerializeForLog(list)));
                return;
            }

            //修改&删除
            foreach (DataRow row in table.Rows)
            {
                string BranchId = BaseUtil.VarToStr(row["BranchId"]);
                // Matching uses BranchId only, not POSId. An old branch counts as kept if any new
                // row carries that BranchId.
                var find = list.Where(s => s.BranchId == BranchId);
                if (find == null || find.Count() == 0)
                {
                    InsertLog("明细设置", string.Format("删除门店：{0}", BranchId));
                    continue;
                }
            }

            foreach (EvtatixBranchSet xddsetinfo in list)
            {
                // Apostrophes are doubled so the value stays inside the quoted DataTable.Select
                // filter; for example a'b becomes 'a''b'. A null BranchId is matched as "".
                DataRow[] findrow = table.Select(string.Format("BranchId='{0}'", (xddsetinfo.BranchId ?? "").Replace("'", "''")));
                if (findrow == null || findrow.Length == 0)
                {
                    InsertLog("明细设置", string.Format("新增门店：{0}", SerializeForLog(xddsetinfo)));
                    continue;
                }
                else
                {
                    // When several old rows share the BranchId (different POSId), only the first
                    // one is compared.
                    DataRow oldrow = findrow[0];
                    string oldEvtatixCustID = BaseUtil.VarToStr(oldrow["EvtatixCustID"]);
                    if (oldEvtatixCustID != xddsetinfo.EvtatixCustID)
                    {
                        InsertLog("明细设置", string.Format("【{2}】修改主店编码：原值：{0}，新值：{1}", oldEvtatixCustID, xddsetinfo.EvtatixCustID, xddsetinfo.BranchId));
                    }
                    string oldEvtatixCustKey = BaseUtil.VarToStr(oldrow["EvtatixCustKey"]);
                    if (oldEvtatixCustKey != xddsetinfo.EvtatixCustKey)
                    {
                        InsertLog("明细设置", string.Format("【{2}】修改商户密钥：原值：{0}，新值：{1}", MaskSecret(oldEvtatixCustKey), MaskSecret(xddsetinfo.EvtatixCustKey), xddsetinfo.BranchId));
                    }
                    string oldEvtatixReturnKey = BaseUtil.VarToStr(oldrow["EvtatixReturnKey"]);
                    if (oldEvtatixReturnKey != xddsetinfo.EvtatixReturnKey)
                    {
                        InsertLog("明细设置", string.Format("【{2}】修改退款密码：原值：{0}，新值：{1}", MaskSecret(oldEvtatixReturnKey), MaskSecret(xddsetinfo.EvtatixReturnKey), xddsetinfo.BranchId));
                    }
                    string oldEvtatixBranchId = BaseUtil.VarToStr(oldrow["EvtatixBranchId"]);
                    if (oldEvtatixBranchId != xddsetinfo.EvtatixBranchId)
                    {
                        InsertLog("明细设置", string.Format("【{2}】修改门店编号：原值：{0}，新值：{1}", oldEvtatixBranchId, xddsetinfo.EvtatixBranchId, xddsetinfo.BranchId));
                    }
                    string oldEvtatixCustBranchId = BaseUtil.VarToStr(oldrow["EvtatixCustBranchId"]);
                    if (oldEvtatixCustBranchId != xddsetinfo.EvtatixCustBranchId)
                    {
                        InsertLog("明细设置", string.Format("【{2}】修改享钱分店编码：原值：{0}，新值：{1}", oldEvtatixCustBranchId, xddsetinfo.EvtatixCustBranchId, xddsetinfo.BranchId));
                    }
                    string oldEvtatixDefaultType = BaseUtil.VarToStr(oldrow["EvtatixDefaultType"]);
                    if (oldEvtatixDefaultType != xddsetinfo.EvtatixDefaultType)
                    {
                        InsertLog("明细设置", string.Format("【{2}】修改默认支付类型：原值：{0}，新值：{1}", oldEvtatixDefaultType, xddsetinfo.EvtatixDefaultType, xddsetinfo.BranchId));
                    }
                    // Same rule as the default row: only an exact "1" reads as 1.
                    int oldShowUnCheap = oldrow["EvtatixShowUnCheap"].ToString() == "1" ? 1 : 0;
                    if (oldShowUnCheap != xddsetinfo.EvtatixShowUnCheap)
                    {
                        InsertLog("明细设置", string.Format("【{2}】修改显示不优惠：原值：{0}，新值：{1}", oldShowUnCheap.ToString(), xddsetinfo.EvtatixShowUnCheap.ToString(), xddsetinfo.BranchId));
                    }
                }

            }

        }



        /// <summary>
        /// Builds a one-row table for the branch whose id is in queryParam.Id, filled with blank
        /// and default values. The columns come from GetTable.
        /// </summary>
        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable table = GetTable();
            table = GetItemBySheetType(table, sheetType, id, param);
            return table;
        }
        protected DataTable GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            string itemId = param.ItemId;
            #region 获取编辑信息
            // Each code column is paired with its display text: type "0" with show-all, flag "0"
            // with not shown, take-out "0" with no. MaxItemFlowId starts at "0".
            DataRow dr = dt.NewRow();
            var branch = EntityBiz<BranchBiz, Branch>.Proxy.Load(id);
            dr["BranchId"] = branch.Id;
            dr["BranchName"] = branch.Name;
            dr["EvtatixCustID"] = "";
            dr["EvtatixCustKey"] = "";
            dr["EvtatixReturnKey"] = "";
            dr["EvtatixBranchId"] = "";
            dr["EvtatixDefaultType"] = "0";
            dr["EvtatixDefaultTypeName"] = "显示全部";
            dr["EvtatixShowUnCheap"] = "0";
            dr["EvtatixShowUnCheapName"] = "不显示";
            dr["EvtatixTakeOut"] = "0";
            dr["EvtatixTakeOutName"] = "否";
            dr["MaxItemFlowId"] = "0";
            dr["LastUploadDate"] = "";
            dt.Rows.Add(dr);
            #endregion
            return dt;
        }
        /// <summary>
        /// Columns added only by name are created as string columns, so all 14 columns hold text.
        /// </summary>
        protected DataTable GetTable()
        {
            DataTable dt = new DataTable
            {
                Columns =
                {
                    "BranchId","BranchName","EvtatixCustID","EvtatixCustKey","EvtatixReturnKey","EvtatixBranchId","EvtatixDefaultType","EvtatixDefaultTypeName","EvtatixShowUnCheap","EvtatixShowUnCheapName","EvtatixTakeOut","EvtatixTakeOutName","MaxItemFlowId","LastUploadDate"
                }
            };
            return dt;
        }

        #region 享钱的方法
        /// <summary>
        /// Handles each entry separately and always returns Status 1. Per-entry outcomes and the
        /// success and error totals are carried in Msg, one line per entry joined with
        /// "&lt;br/&gt;".
        /// </summary>
        [HttpPost]
        public ObjResult ItemToEVTATIX(List<EvtatixBranchSet> objs)
        {
            ObjResult result = new ObjResult
            {
                Status = 0
            };
            string Msg = "";
            int successCount = 0;
            int errorCount = 0;
            for (int i = 0; i < objs.Count; i++)
            {
                var entity = objs[i];
                int MaxItemFlowId = entity.MaxItemFlowId;
                string BranchId = entity.BranchId;
                string cid = entity.EvtatixCustID;
                string evtatixBranchId = entity.EvtatixBranchId;
                string posId = entity.POSId;
                // An entry without a customer id counts as an error and makes no network call.
                if (string.IsNullOrEmpty(cid))
                {
                    errorCount++;
                    Msg += entity.BranchName + "，失败原因：账号为空；<br/>";
                    continue;
                }
                int uploadCount = 0; //记录此次上传有商品上传有几个商品信息
                // The serialize then deserialize step turns whatever SelectEVTATIXItem returns into
                // EVTATIXItemNewEntry objects with matching property names.
                List<EVTATIXItemNewEntry> EVTATIXItemEntrys = JsonConvert.DeserializeObject<List<EVTATIXItemNewEntry>>(JsonConvert.SerializeObject(EntityBiz<ItemBiz, Item>.Proxy.SelectEVTATIXItem(MaxItemFlowId.ToString())));
                if (EVTATIXItemEntrys != null && EVTATIXItemEntrys.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    // The session user's operating branch name, id and name are sent with the
                    // customer id, remote branch id and POS id.
                    sb.Append("mid=" + cid + "&store_id=" + evtatixBranchId + "&store_name=" + Sess.User.OperBranchName + "&store_address=&");
                    sb.Append("store_user=&store_telephone=&user_id=" + Sess.User.ID + "&user_name=" + Sess.User.Name + "&user_mobile=&");
                    sb.Append("posId=" + posId + "&dog_id=&pos_id=&pos_version=1&pos_type=1&longitude=0&latitude=0&");
                    string requestBody = sb.ToString();
                    var EVTATIXInit = JsonConvert.DeserializeObject<EvtatixGetInitResultInfo>(EvtatixCommon.HttpPost("https://api.xiangqianpos.com/api/shop_init", requestBody));
                    // The returned cid and sign become the appid and the signing secret for every
                    // batch of this entry. A missing data object or an empty cid produces the
                    // account-error line instead.
                    if (EVTATIXInit != null && EVTATIXInit.data != null && !string.IsNullOrEmpty(EVTATIXInit.data.cid))
                    {
                        string appId = EVTATIXInit.data.cid;  //通讯秘钥
                        string appKey = EVTATIXInit.data.sign;

                        int currentSuccessCount = 0;
                        int currentErrorCount = 0;
                        List<EVTATIXItemNewEntry> currentEVTATIXItemEntrys = new List<EVTATIXItemNewEntry>();
                        foreach (var item in EVTATIXItemEntrys)
                        {
                            currentEVTATIXItemEntrys.Add(item);
                            uploadCount++;
                            // Items are flushed in batches of ten, and the leftover batch is sent
                            // at 378. For example, 23 items go out as 10, 10 and 3. Each batch
                            // adds its full size to either the success or the error count.
                            if (currentEVTATIXItemEntrys.Count >= 10)
                            {
                                if (!ABatchItemToEVTATIX(currentEVTATIXItemEntrys, appId, appKey))
                                    currentErrorCount += currentEVTATIXItemEntrys.Count;
                                else
                                    currentSuccessCount += currentEVTATIXItemEntrys.Count;
                                currentEVTATIXItemEntrys.Clear();
                            }
                        }

                        if (currentEVTATIXItemEntrys.Count > 0)
                        {
                            if (!ABatchItemToEVTATIX(currentEVTATIXItemEntrys, appId, appKey))
                                currentErrorCount += currentEVTATIXItemEntrys.Count;
                            else
                                currentSuccessCount += currentEVTATIXItemEntrys.Count;
                        }
                        // The flow id is advanced only when no batch failed. After a partial
                        // failure the next run re-sends every item from the old position,
                        // including items already accepted.
                        if (currentErrorCount == 0)
                        {
                            successCount++;
                            EntityBiz<EvtatixBranchSetBiz, EvtatixBranchSet>.Proxy.UpdateMaxFlowId(BranchId, cid, posId);
                        }
                        else
                            errorCount++;
                        Msg += entity.BranchName + "," + entity.EvtatixCustID + "：成功" + currentSuccessCount + "，失败" + currentErrorCount + "；<br/>";
                    }
                    else
                    {
                        errorCount++;
                        Msg += entity.BranchName + "," + entity.EvtatixCustID + "，失败原因：账号信息错误；<br/>";
                    }
                }
                else
                {
                    // Having no new items counts as success. Neither the remote service nor the
                    // stored flow id is touched.
                    successCount++;
                    Msg += entity.BranchName + "," + entity.EvtatixCustID + "：没有新的商品需要同步；<br/>";
                }
            }
            result.Msg = "同步外卖商品结束。<br/>门店X享钱品牌编码总共" + objs.Count + "个，成功" + successCount + "个，失败" + errorCount + "个<br/>"
                + Msg;
            result.Status = 1;

            return result;
        }

        /// <summary>
        /// Returns true when the service answers code 0. Returns false on any other code or on any
        /// exception, and both cases are logged.
        /// </summary>
        public bool ABatchItemToEVTATIX(List<EVTATIXItemNewEntry> EVTATIXItemEntrys, string cid, string sign)
        {
            try
            {
                var data = JsonConvert.SerializeObject(EVTATIXItemEntrys);
                if (string.IsNullOrWhiteSpace(data))
                    return true;

                // The timestamp is the seconds between the current local time and 1970-01-01 as
                // converted here. Formatting and parsing the current time through VarToDate drops
                // the milliseconds.
                DateTime timeStampStart = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)); //定义timeStampStart
                TimeSpan toNow = BaseUtil.VarToDate(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) - timeStampStart; //当地时区时间差
                long timeStamp = (long)toNow.TotalSeconds;
                string timestamp = timeStamp.ToString();

                // device_id is the first address listed for the local host name.
                IPHostEntry localhost = Dns.GetHostByName(Dns.GetHostName());
                IPAddress localaddr = localhost.AddressList[0];

                var content = new Dictionary<string, string>() {
                                {"appid",cid},
                                {"device_id",localaddr.ToString()},
                                {"json",data},
                                {"timestamp",timestamp},
                                {"type","2"} };

                // The five keys are ordered ascending: appid, device_id, json, timestamp, type.
                // The lazy ordering is enumerated twice and gives the same order both times.
                var contentOrder = content.OrderBy(d => d.Key);  //order by升序

                //拼接字符
                string parts = "";
                // The signature is built over raw, unencoded values joined as key=value with "&".
                // The sign is appended with no separator, then MD5 is taken and lowercased. For
                // example: "appid=A&device_id=D&json=[...]&timestamp=T&type=2" followed by the
                // sign.
                foreach (var kv in contentOrder)
                    parts += kv.Key + "=" + kv.Value + "&";
                // Trim removes the trailing "&" left by the loop.
                parts = parts.Trim('&');
                var sig = EvtatixCommon.EnMD5(parts + sign).ToLower();

                //发送uri
                string requestBody = "";
                // Same key order as the signed string, but here the values are URL-encoded for the
                // form body.
                foreach (var kv in contentOrder)
                    requestBody += kv.Key + "=" + HttpUtility.UrlEncode(kv.Value) + "&";
                requestBody = requestBody.Trim('&');

                // The sign is appended last and is not itself part of the signed string.
                requestBody += string.Format("&sign={0}", sig);
                var result = EvtatixCommon.HttpPost("https://api.xiangqianpos.com/api/upload", requestBody);
                var resultEntry = JsonConvert.DeserializeObject<EvtatixGetUploadEvtatixItemResultInfo>(result);
                // A response that does not parse ends up in the catch block and returns false.
                if (resultEntry.code == 0)
                    return true;
                // The full request body and the raw response are logged together for a failed
                // upload.
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("请求：" + requestBody + "。返回：" + result));
                return false;
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Writes one SysLog for the current user, with any null user field stored as the text
        /// "null". FuncName gets a fixed prefix, and OperDate is local time with milliseconds.
        /// </summary>
        private void InsertLog(string title, string StrValue)
        {
            SysLog sysLog = new SysLog();
            sysLog.OperId = user.ID == null ? "null" : user.ID;
            sysLog.OperName = user.Name == null ? "null" : user.Name;
            sysLog.LoginIp = user.LoginIP == null ? "null" : user.LoginIP;
            sysLog.BranchId = user.OrganNo == null ? "null" : user.OrganNo;
            sysLog.LogType = "0";
            sysLog.FuncName = "门店享钱设置-" + title;
            sysLog.OperDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            sysLog.Description = StrValue;
            EntityBiz<SysLogBiz, SysLog>.Proxy.Insert(sysLog);
        }
        #endregion
    }
}
