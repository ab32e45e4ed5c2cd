/*
 * Turns a numeric card-number range into a list of unsaved member cards, checks it, and then
 * stores the list the user sends back. GetLoadData gives the page its card-type options and
 * settings. MakeCard walks StartNo..EndNo and builds each number. A number can get random digits
 * or an EAN-13 check digit. Numbers holding an ignored sequence are dropped, and all numbers
 * already on file are reported together. SaveCard takes the list from the client, fills in login
 * and flag fields, inserts it in one call and writes an action log.
 */
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Data;

namespace PelmeRa.Web.Controllers.Vip
{
    
	/// <summary>
	/// MakeVipCardController:会员卡号生成
	/// </summary>
	public class MakeVipCardController :PelmeRa.Web.Controllers.Page.ListPageController 
	{
        #region Api 相关设置

        /// <summary>
        /// Supplies the function code that the list-page base class asks for.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0606";
        }

        #endregion

        #region Api Action

        [HttpGet]
        /// <summary>
        /// 获取数据
        /// </summary>
        public object GetLoadData()
        {
            // Card types come from the CardFlag dictionary with OptionId '3' left out.
            DataTable cardFlag = DictTableBiz.Proxy.GetDict("CardFlag", " OptionId <> '3'");
            // Any setting value other than "0" turns on the per-branch card option.
            bool useSlaveBranch = SysSettingBiz.Proxy.LoadByKey("Vip_VipCard_ValidBranch",Sess.User.OrganNo).Value == "0" ? false : true;
            string vipAutoIdChar = MiscBiz.Proxy.GetSystemValue("Vip_VipAutoId_Char", null);
            // Empty list so the page starts with an empty grid.
            List<VipM> vipMList = new List<VipM>();
            return new
            {
                CardFlag = cardFlag,
                UseSlaveBranch = useSlaveBranch,
                VipAutoIdChar = vipAutoIdChar,
                VipMList = vipMList
            };
            
        }
        /// <summary>
        /// 生成卡号
        /// </summary>
        [HttpPost]
        public object MakeCard(MakeVipCardModel entity)
        {
            ObjResult res = new ObjResult() { Status = 1, Msg = "" };
            List<VipM> vipMList = new List<VipM>();

            // Width that each generated number is left-padded to: the trimmed length of EndNo, so
            // StartNo "0100" to EndNo "0105" gives "0100".."0105".
            int rs = entity.EndNo.Trim().Length;
            VipM vipMInfo;
            int RandNum = 0;
            // Splitting on ',' leaves the whole literal as the single element, so SeedArr[0] is
            // the full string passed to ReturnRandom.
            string[] SeedArr = "01235689".Split(',');
            


            // A random suffix is added only when RandNum ends up above zero, so zero or negative
            // RandCode means none.
            if (entity.RandCode != 0)
            {
                RandNum = entity.RandCode;
            }

            bool UseEAN13 = entity.UseEAN13;
            // EAN-13 mode needs exactly 12 digits from the padded range, because CreateEAN13Card
            // only appends a check digit to a 12-character input. So random digits, prefix and
            // suffix are all switched off.
            if(UseEAN13)
            {
                RandNum = 0;
                if(entity.EndNo.Trim().Length != 12)
                {
                    res.Msg = "卡段必须为12位长度的数字。";
                    res.Status = 0;

                    return new { vipMList, res };
                }

                entity.ProChar = "";
                entity.LasChar = "";
            }

            bool useSlaveBranch = SysSettingBiz.Proxy.LoadByKey("Vip_VipCard_ValidBranch",Sess.User.OrganNo).Value == "0" ? false : true;
            // VipCls carries both key and display name. The id is decoded from it, and the name is
            // the last part after ']'.
            string vipClsId = ZalvoRa.Core.BaseUtil.DecodeKeyAsStr(entity.VipCls.Trim());
            string vipClsName = ZalvoRa.Core.StrUtil.GetLastWord(entity.VipCls.Trim(), ']');

            if (!string.IsNullOrEmpty(entity.EndNo))
            {
                bool have = false;
                string haveCardNo = "";

                // Inclusive range: StartNo "100" to EndNo "105" runs i = 0..5, six candidates.
                for (int i = 0; i <= Convert.ToDouble(entity.EndNo.Trim()) - Convert.ToDouble(entity.StartNo.Trim()); i++)
                {
                    vipMInfo = new VipM();
                    vipMInfo.VipClsId = vipClsId;
                    vipMInfo.VipClsName = vipClsName;
                    vipMInfo.CardFlag = entity.CardFlag.Trim();
                    vipMInfo.CardFlagName = entity.CardFlagName;

                    if (useSlaveBranch)
                    {
                        vipMInfo.BranchId = entity.BranchId;
                    }

                    if (useSlaveBranch)
                    {
                        vipMInfo.BranchId = entity.BranchId;
                    }

                    vipMInfo.Status = "1";
                    vipMInfo.StatusName = "未发卡";

                    string inVipId = "";
                    // Full-width commas are turned into ASCII commas first, so "4，7" and "4,7"
                    // both give ["4","7"].
                    List<string> ignoreNums = entity.IgnoreNum.Replace("，", ",").Split(',').ToList();
   
                    if (RandNum > 0)
                    {
                        // Padded sequence number followed by RandNum random characters. The suffix
                        // alone is already free of ignored entries, but the check below covers the
                        // whole number.
                        inVipId = Convert.ToString(Convert.ToDouble(entity.StartNo) + i).PadLeft(rs, '0')
                            + ReturnRandom(SeedArr[0], RandNum, ignoreNums);
                    }
                    else
                    {
                        inVipId = Convert.ToString(Convert.ToDouble(entity.StartNo) + i).PadLeft(rs, '0');

                    }


                    //判断是否有屏蔽数字
                    bool pingbi = true;
                    // The leading "_" lets an entry such as "_9" match only numbers that start
                    // with 9, while "4" matches a 4 anywhere.
                    string tmpVipIdVal = "_" + inVipId;
                    // Empty entries, such as from a trailing comma, are skipped so they do not
                    // match every number.
                    int tmpIndex = ignoreNums.FindIndex(y => (!string.IsNullOrEmpty(y) && tmpVipIdVal.Contains(y)));
                    if (tmpIndex >= 0)
                    {
                        pingbi = false;
                    }
                    // Numbers that hold an ignored sequence are left out, so the list can be
                    // shorter than the range.
                    if (pingbi)
                    {
                        vipMInfo.Id = entity.ProChar + inVipId + entity.LasChar;
                        if (UseEAN13)
                        {
                            vipMInfo.Id = CreateEAN13Card(vipMInfo.Id);//生成EAN13 的13位随机数
                        }
                        // A true result means the Id is already on file. All such Ids are gathered
                        // so one message can list them.
                        if (VipMBiz.Proxy.CheckId(vipMInfo.Id))
                        {
                            have = true;
                            haveCardNo = haveCardNo + vipMInfo.Id + ",";
                        }
                        vipMList.Add(vipMInfo);
                    }
                }


                // On any clash, status 0 is returned together with the full generated list.
                if (have == true)
                {
                    res.Msg = "卡号已存在，请重新制定规则。已存在卡号有\n" + haveCardNo;
                    res.Status = 0;

                    return new { vipMList, res };
                }
            }


            return new { vipMList, res };
        }
        
        /// <summary>
        /// Appends the EAN-13 check digit to a 12-digit string and returns "" for any other length.
        /// Digits at even indexes weigh 1 and odd indexes weigh 3. For "400638133393": 20 + 3×23 =
        /// 89, 10 − 9 = 1, giving "4006381333931".
        /// </summary>
        protected string CreateEAN13Card(string str)
        {
            string EAN13Card = "";
            if(str.Length==12)
            {
                int evenSum = 0;
                int oddSum = 0;
                for(int i=0;i<12;i++)
                {
                    evenSum = evenSum + Convert.ToInt32(str.Substring(i,1));
                    // Extra increment makes each pass use one even and one odd position.
                    i++;
                    oddSum = oddSum + Convert.ToInt32(str.Substring(i, 1));
                }

                int resSum = 10 - (evenSum + (oddSum * 3)) % 10;
                // A sum that is already a multiple of 10 would give 10 here; the check digit must
                // be 0 instead.
                if (resSum == 10)
                {
                    resSum = 0;
                }
                EAN13Card = str + resSum.ToString();
            }

            return EAN13Card;
        }

        /// <summary>
        /// 保存生成的卡号
        /// </summary>
        public object SaveCard(List<VipM> VipList)
        {
            ObjResult res = new ObjResult() { Status = 1, Msg = "" };
          
            // The list must hold at least one card. The class is loaded from the first card's
            // VipClsId.
            VipCls vipCls = VipClsBiz.Proxy.Load(VipList[0].VipClsId);//卡类
            var depoist = vipCls.Deposit;
            for (int i = 0; i < VipList.Count; i++)
            {
                VipM vipM = VipList[i];
                // The card number doubles as the login account.
                vipM.LoginAccount = vipM.Id;
                // Initial password is the last four characters of the Id, e.g. "0100123456" gives
                // "3456". Ids of four characters or fewer are used whole.
                vipM.LoginPassword = (vipM.Id.Length > 4) ? vipM.Id.Substring(vipM.Id.Length - 4, 4) : vipM.Id;
                // The password is stored only in the form StreamUtil.Encrypt returns.
                vipM.LoginPassword = StreamUtil.Encrypt(vipM.LoginPassword, "12345679");
                vipM.VipCreditBranchGrantFlag = "0";

                // MakeDate is stamped only for status "1", the status MakeCard gives every new
                // card.
                if (vipM.Status == "1") {
                    vipM.MakeDate = DateTime.Now;
                }
                
                vipM.AcceptMessageFlag = true;
                vipM.VipOnlinePayFlag = false;       
                VipList[i] = vipM;
            }

            // All cards are inserted in one call after the loop has filled their fields.
            VipMBiz.Proxy.InsertMList(VipList);
            
            res.Msg = "批量生成卡号成功，共生成：" + VipList.Count.ToString() + "张卡。";
            if (VipList.Count > 0)
            {
                Share.LogAction("生成卡号", string.Format("批量生成卡号，共生成{0}张卡。卡类别:{1}，卡类型:{2}，卡号:{3}",
                    VipList.Count, VipList[0].VipClsId, VipList[0].CardFlagName, string.Join(",", VipList.Select(o => o.Id))), "", "");
            }
            return new
            {
                res
            };
        }
        /// <summary>
        /// 生成随机数
        /// </summary>
        private string ReturnRandom(string str, int randStr, List<string> ignoreNums)
        {
            string res = "";
            do
            {
                // Draws again until no non-empty ignore entry appears in the result.
                res = ZalvoRa.Core.CipherHelper.CreateRandom(str, randStr);
            } while (ignoreNums.FindIndex(y => (!string.IsNullOrEmpty(y) && res.Contains(y))) >= 0);
            System.Threading.Thread.Sleep(1);
            return res;
        }

        #endregion
        public string vipClsId { get; set; }
    }

   
    /// <summary>
    /// MakeVipCardModel
    /// </summary>
    public class MakeVipCardModel
    {
        /// <summary>
        /// 卡号起始段
        /// </summary>
        public string StartNo { get; set; }
        /// <summary>
        ///卡号终止段
        /// </summary>
        public string EndNo { get; set; }
        /// <summary>
        /// 生日卡号段
        /// </summary>
        public string Section { get; set; }
        /// <summary>
        /// 卡型号
        /// </summary>
        public string CardFlag { get; set; }
        /// <summary>
        ///卡型号名称
        /// </summary>
        public string CardFlagName { get; set; }
        /// <summary>
        ///卡状态
        /// </summary>
        public string CardStatu { get; set; }
        /// <summary>
        /// 会员卡类别
        /// </summary>
        public string VipCls { get; set; }
        /// <summary>
        /// 卡所属门店Key
        /// </summary>
        public string BranchId { get; set; }

        /// <summary>
        /// 卡号前缀
        /// </summary>
        public string ProChar { get; set; }
        /// <summary>
        /// 卡号后缀
        /// </summary>
        public string LasChar { get; set; }


        /// <summary>
        /// 忽略数字
        /// </summary>
        public string IgnoreNum { get; set; }

        /// <summary>
        /// 生产数量
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// 随机码个数
        /// </summary>
        public int RandCode { get; set; }
        /// <summary>
        /// 是否使用AN13卡号
        /// </summary>
        public bool UseEAN13 { get; set; }

    }


}
