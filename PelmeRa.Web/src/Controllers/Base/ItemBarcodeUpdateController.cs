/*
 * Handles a POST that changes an item's international barcode. UpdateItemBarcode splits one
 * comma-separated string into five fields and checks the new barcode's length. It then calls
 * OnValidate, which runs an ordered chain of checks and returns either an error message or the
 * literal "true". Only on "true" does it ask ItemBiz to store the new barcode, after which
 * InsertLog records the change against the current session user. OnValidate calls VerifyBarcode
 * for valuation flags "0" and "2", and VerifyBarcode applies a 13-digit check-digit test when the
 * organisation's verify setting is on.
 */
using System;
using System.Net.Http;
using PelmeRa.Model;

using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Page;

using PelmeRa.Web.Models;
using System.Web.Http;
using ZalvoRa.Core;
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.Global;

namespace PelmeRa.Web.Controllers.Base
{
    public class ItemBarcodeUpdateController : ListPageController<Item>
    {
        /// <summary>
        /// /基础档案-商品档案修改条码保存
        /// </summary>
        /// <param name="condition">商品编码,原国际条码,新国际条码及标志，以逗号分隔</param>
        /// <returns></returns>
        [HttpPost]
        public string UpdateItemBarcode(string condition)
        {
            // The five fields are read by fixed index without a count check, so a condition with
            // fewer than five comma-separated parts throws IndexOutOfRangeException.
            string[] cons = condition.Split(',');
            string itemId = cons[0];
            string oldBarcode = cons[1];
            string newBarcode = cons[2];
            string itemBarcodeUnitFlag = cons[3];
            string valuationFlag = cons[4];

            //验证国际条码长度
            if (newBarcode.Length < 1 || newBarcode.Length > 16)
            {
                // Only the length is checked here, 1 to 16 characters; OnValidate applies every
                // other rule.
                return "国际条码必须1位到16位数字。";
            }
            // The string "true" is the success sentinel; any other value is an error message
            // returned to the caller unchanged.
            string validateResult = OnValidate(itemId, oldBarcode, newBarcode, itemBarcodeUnitFlag, valuationFlag);
            if (validateResult != "true")
            {
                return validateResult;
            }

            // The barcode is updated only after every check passes, and the log entry is written
            // only after the update returns.
            ItemBiz.Proxy.UpdateBarcodeInfo(itemId, oldBarcode, newBarcode);

            //记录日志
            SysSetting slog = new SysSetting();
            // InsertLog reads only Name from this object, for its FuncName.
            slog.Id = "";
            slog.Name = "更改国际条码";
            slog.Value = newBarcode;
            // For item "1001", old "123" and new "456", this gives "将商品1001的国际条码[123]修改为[456]".
            string str = "将商品" + itemId + "的国际条码[" + oldBarcode + "]" + "修改为[" + newBarcode + "]";
            //记录操作日志
            InsertLog(slog, str);

            return "条码修改成功！";
        }

        /// <summary>
        /// 修改验证
        /// </summary>
        /// <returns></returns>
        protected string OnValidate(string itemId, string oldBarcode, string newBarcode, string ItemBarcodeUnitFlag, string ValuationFlag)
        {
            // The checks run in this order, and the first one that fails returns its message.
            if (newBarcode == "")
            {
                return "请输入新国际条码。";
            }
            if (newBarcode == oldBarcode)
            {
                return "原国际条码不能与新国际条码相同。";
            }
            // With flag "1", a barcode equal to the item's own code is rejected.
            if (ItemBarcodeUnitFlag == "1" && itemId == newBarcode)
            {
                return "大包装条码不能商品编码相同。";
            }
            // Check-digit verification applies only to valuation flags "0" and "2". VerifyBarcode
            // leaves result empty when the barcode passes or when verification is switched off.
            if (ValuationFlag == "0" || ValuationFlag == "2")
            {
                string result = string.Empty;
                VerifyBarcode(ref result, newBarcode);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }

            //验证五位码不可以重复
            SysSetting barcodeSetting = SysSettingBiz.Proxy.LoadByKey("Base_Item_Barcode", Sess.User.OrganNo);
            // A missing setting or the value "0" turns uniqueness off; any other value turns it
            // on.
            string barcodeUnique = (barcodeSetting == null || barcodeSetting.Value == "0") ? "0" : "1";

            string initialCharacters = "22";
            // A barcode of 13 or 18 characters that starts with "22" is rejected, so
            // "2200000000001" fails while "6900000000001" goes on.
            if (newBarcode.Length == 13 || newBarcode.Length == 18)
            {
                if (newBarcode.IndexOf(initialCharacters) == 0)
                {
                    return "国际条码与生鲜码格式冲突。";
                }
            }
            //与其他商品编码冲突验证
            if (ItemBiz.Proxy.IfBarcodeLikeItemId(itemId,newBarcode))
            {
                return "国际条码不能与其他商品编码相同，保存失败。";
            }
            //条码流水重复
            if (barcodeUnique == "1" && ItemBiz.Proxy.IsExistsBarCode(newBarcode, itemId))
            {
                return "已存在的国际条码，请重新输入。";
            }

            // With uniqueness off, a 5-character barcode (after trimming) with a non-"0" valuation
            // flag must still be unique. With uniqueness on, the earlier check has already covered
            // it.
            if (ValuationFlag != "0" && barcodeUnique == "0" && newBarcode.Trim().Length == 5)
            {
                if (ItemBiz.Proxy.IsExistsBarCode(newBarcode, itemId))
                {
                    return "五位生鲜码不可以重复，请重新输入。";
                }
            }
            // Non-"0" valuation barcodes need at least 5 characters; the caller already caps
            // length at 16.
            if (ValuationFlag != "0" && newBarcode.Length < 5)
            {
                return "生鲜码必须为5-16位。";
            }
            //一品多码内重复
            if (ItemBiz.Proxy.IsExistsMutilBarCode(itemId, newBarcode))
            {
                return "国际条码不能和一品多码内条码相同，请重新输入。";
            }
            //与一品多包装重复
            if (ItemBiz.Proxy.IsExistsBarCodeUnit(newBarcode, ""))
            {
                return "国际条码不能与一品多包装码相同，保存失败。";
            }
            // The existing-count result is turned into an int; with flag "1", any count above zero
            // is rejected.
            int isExistCount = ZalvoRa.Core.BaseUtil.VarToInt(Bll.EntityBiz<ItemBarcodeUnitBiz, Model.BaseInfo.ItemBarcodeUnit>.Proxy.IsExistBarcodeUnit(itemId, newBarcode));
            if (ItemBarcodeUnitFlag == "1" && isExistCount > 0)
            {
                return "多包装条码不能与其他条码相同，请重新输入。";
            }
            return "true";
        }

        /// <summary>
        /// Reports failure by writing a message into result; on success or with verification off it
        /// leaves result untouched.
        /// </summary>
        private void VerifyBarcode(ref string result, string itemBarcode)
        {
            try
            {
                SysSetting verifySetting = SysSettingBiz.Proxy.LoadByKey("Base_Item_BarcodeVerify", Sess.User.OrganNo);//参数设置验证
                string verifyFlag = (verifySetting != null && verifySetting.Value == "1") ? "1" : "0";

                if (verifyFlag == "1")
                {
                    if (itemBarcode.Length != 13)
                    {
                        result = "非生鲜商品国际条码必须为13位字符。";
                    }
                    else
                    {
                        char[] digits = itemBarcode.Trim().ToCharArray();
                        int si_On = 0;
                        int si_Two = 0;
                        // The first 12 digits are summed by position: even indexes go to si_On and
                        // odd indexes to si_Two, which is weighted by 3. For "4006381333931",
                        // si_On is 20 and si_Two is 23, so 69 + 20 = 89, and (10 - 9) % 10 = 1
                        // matches the last digit.
                        for (int i = 0; i < digits.Length - 1; i++)
                        {
                            if (i % 2 == 0)
                            {
                                si_On += int.Parse(digits[i].ToString());
                            }
                            else
                            {
                                si_Two += int.Parse(digits[i].ToString());
                            }
                        }
                        int remainder = ((si_Two * 3) + si_On) % 10;
                        if ((10 - remainder) % 10 != int.Parse(digits[12].ToString()))
                        {
                            result = "此13位国际条码必须符合规范。";
                        }
                    }
                }
            }
            catch (Exception)
            {
                result = "此13位国际条码必须符合规范。";
            }
        }

        private void InsertLog(SysSetting ss, string ustr)
        {
            SysLog slog = new SysLog();
            // A null session value is stored as the literal text "null".
            slog.OperId = Sess.User.ID == null ? "null" : Sess.User.ID;
            slog.OperName = Sess.User.Name == null ? "null" : Sess.User.Name;
            slog.LoginIp = Sess.User.LoginIP == null ? "null" : Sess.User.LoginIP;
            slog.BranchId = Sess.User.OrganNo == null ? "null" : Sess.User.OrganNo;
            slog.LogType = "0";
            slog.FuncName = "档案-" + ss.Name;
            slog.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            //Desc
            string descstr = "[" + slog.OperId + "]" + slog.OperName + ustr;
            slog.Description = descstr;
            SysLogBiz.Proxy.Insert(slog);
        }

    }
}
