/*
 * Works out which buttons and actions the signed-in user may use on one function page, and returns
 * them to the page as a PowerItem. A subclass supplies the function id through GetFuncId;
 * LoadPower passes it to GetLoadPower, which builds the flags with GetPowerItemByFuncId and
 * SetBtnPower. LoadPower then sets CanPertinent by checking whether the id is in a cached,
 * comma-wrapped list of sheet ids. The session must already hold a SessUser under the key "User"
 * before any of this runs.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Aspose.Cells;
using Quanerel.Core;
using Newtonsoft.Json;

namespace PelmeRa.Web.Controllers.Page
{
    /// <summary>
    /// 级别的Controller声明SessionFilter是必须的，主要作用是web的Session与业务的Session进行交换
    /// </summary>
    [SessionFilter]
    [RequestAuthorize]
    [ApiException]
    public class BasePageController : ApiController
    {
        /// <summary>
        /// Cache of the sheet-id list as ",id," pieces joined together. It is static, so all
        /// controllers and all requests share it once it is filled.
        /// </summary>
        protected static string pertinentList = null;
        /// <summary>
        /// The attribute limits LoadPower to HTTP POST, and LoadPower is public, so it can be
        /// reached as an action on every derived controller.
        /// </summary>
        [AcceptVerbs("Post")]
        /// <summary>
        /// 实现Session转储，功能状态控制
        /// </summary>
        public PowerItem LoadPower()
        {
            string funcId = GetFuncId();
            PowerItem power = GetLoadPower();

            #region 用于判断改功能是否启用财务模式
            // Each id is wrapped in commas in the cache, so searching for ",id," matches whole ids
            // only: for the list ",3,,12," the id 2 is not found, while 12 is. This is set again
            // after GetLoadPower so the flag follows the list even when a subclass overrides
            // GetLoadPower.
            if (getPertinentList().IndexOf("," + funcId + ",") >= 0)
            {
                power.CanPertinent = true;
            }
            else
            {
                power.CanPertinent = false;
            }
            #endregion
            return power;
        }

        /// <summary>
        /// 默认的权限
        /// </summary>
        public PowerItem Power { get; set; }

        protected string getPertinentList()
        {
            if (string.IsNullOrEmpty(pertinentList))
            {
                // The list is loaded only while the cache is null or empty. If the query returns
                // no rows, the result stays "" and the query runs again on the next call.
                DataTable dt = SysSheetTemplateBiz.Proxy.GetSysPertinentSheetList();
                string result = "";
                foreach (DataRow item in dt.Rows)
                {
                    // Two rows with Id 3 and 12 give ",3,,12,". The adjoining commas are expected,
                    // because lookups search for the comma-wrapped id.
                    result += "," + item["Id"] + ",";
                }
                pertinentList = result;
            }
            return pertinentList;
        }

        ///<summary>
        /// 根据功能标识得到该功能的权限
        ///</summary>
        ///<param name="funcId"> </param>
        protected PowerItem GetPowerItemByFuncId(string funcId)
        {
            PowerItem power = new PowerItem();
            // The user is read from the session under "User", so the session filter on this class
            // must have filled it before this runs.
            SessUser tempSessUser = this.SessionExt().Get<SessUser>("User");
            Boolean IsAdmin = false;
            // A user counts as administrator when the role list contains "admin"; this changes
            // both the length-mismatch handling and SetBtnPower.
            if (tempSessUser.RoleNoList.Contains("admin"))
                IsAdmin = true;
            power.CanBrowse = false;
            power.CanInsert = false;
            power.CanUpdate = false;
            power.CanDelete = false;
            power.CanApprove = false;
            power.CanPrint = false;
            power.CanConfirm = false;
            power.CanExport = false;
            power.CanCopy = false;
            power.CanStop = false;
            power.CanRelease = false;
            power.CanUpdSheet = false;
            power.CanCancel = false;
            power.CanSendMsg = false;
            power.CanMakeCard = false;
            power.CanDeposit = false;
            power.CanManualReturn = false;
            power.CanSendBegin = false;
            power.CanSendCancel = false;
            power.CanSendComplete = false;
            power.CanSettingCol = false;
            power.CanTransfer = false;
            power.CanOpenCard = false;
            power.Canlost = false;
            power.Canresume = false;
            power.Canreturn = false;
            power.Candestroy = false;
            power.Canbanchdo = false;
            power.CanCheckAccount = false;
            power.CanOperate = false;
            power.CanSetInterface = false;
            power.CanBatchApprove = false;
            power.CanDelayDate = false;
            power.CanDepositClear = false;
            // The role's rights for this function arrive as a string of '1'/'0' characters, one
            // per button caption.
            string powerNoList = SysFuncBiz.Proxy.GetPowerOfRole(tempSessUser.RoleNO, funcId);

            // When the role has no rights string, the method returns with every flag set above
            // left false, including for administrators.
            if (string.IsNullOrEmpty(powerNoList))
            {
                return power;
            }
            // The function's caption holds the comma-separated button names, given in the same
            // order as the rights characters.
            string funcBtnName = SysFuncBiz.Proxy.Load(funcId).FuncCaption;
            if (powerNoList.Length > 0 && funcBtnName.Length > 0)
            {
                string[] funcBtnNameArray = funcBtnName.Split(',');
                char[] powerArray = powerNoList.ToCharArray();
                // The captions and rights are matched by position, so their counts must agree. A
                // non-administrator with a mismatch keeps all flags false.
                if (funcBtnNameArray.Length != powerArray.Length)
                {
                    if (IsAdmin)  //如果是系统管理员，权限数列不一样，则也将所有权限置1
                    {
                        // For example, 5 captions against the rights "101" gives lengthDiff 2, and
                        // the rights become "10111". If the rights are longer than the captions,
                        // lengthDiff is negative and nothing is added.
                        int lengthDiff = funcBtnNameArray.Length - powerArray.Length;
                        for (int i = 0; i < lengthDiff; i++)
                        {
                            powerNoList += "1";
                        }
                        powerArray = powerNoList.ToCharArray();
                        SetBtnPower(power, IsAdmin, funcBtnNameArray, powerArray);
                    }
                    // Both mismatch cases return here, so SetBtnPower is never reached again below
                    // with unequal lengths.
                    return power;
                }
                // With equal counts, each caption takes its own character: captions of browse and
                // insert with rights "10" set CanBrowse only.
                SetBtnPower(power, IsAdmin, funcBtnNameArray, powerArray); //如果权限数列长度一样，则按权限值去设置权限
            }
            return power;
        }

        /// <summary>
        /// Turns each caption into one PowerItem flag. It only ever sets flags to true and never
        /// clears them, so the caller has to start from a PowerItem with the flags already set
        /// false.
        /// </summary>
        private static void SetBtnPower(PowerItem power, Boolean IsAdmin, string[] funcBtnNameArray, char[] powerArray)
        {
            // The loop is bounded by the caption count and indexes powerArray with the same i, so
            // powerArray must be at least as long as the captions.
            for (int i = 0; i < funcBtnNameArray.Length; i++)
            {
                // For an administrator the rights character is still read, but HasPower is true
                // whatever its value.
                Boolean HasPower = powerArray[i] == '1' || IsAdmin; //判断该角色是否有此按扭的权限
                // Captions are compared as exact strings, and each caption sets at most one flag.
                // Some flags accept two captions, such as a single and a batch form. A caption
                // that matches none of the labels, or a caption without rights, changes nothing.
                if (funcBtnNameArray[i] == "浏览" && HasPower)
                {
                    power.CanBrowse = true;
                }
                else if (funcBtnNameArray[i] == "新增" && HasPower)
                {
                    power.CanInsert = true;
                }
                else if (funcBtnNameArray[i] == "保存" && HasPower)
                {
                    power.CanUpdate = true;
                }
                else if (funcBtnNameArray[i] == "删除" && HasPower)
                {
                    power.CanDelete = true;
                }
                else if (new[] { "确认", "批量确认" }.Contains(funcBtnNameArray[i]) && HasPower)
                {
                    power.CanConfirm = true;
                }
                else if (funcBtnNameArray[i] == "审核" && HasPower)
                {
                    power.CanApprove = true;
                }
                else if (funcBtnNameArray[i] == "打印" && HasPower)
                {
                    power.CanPrint = true;
                }
                else if (funcBtnNameArray[i] == "复制" && HasPower)
                {
                    power.CanCopy = true;
                }
                else if (funcBtnNameArray[i] == "终止" && HasPower)
                {
                    power.CanStop = true;
                }
                else if (funcBtnNameArray[i] == "导出" && HasPower)
                {
                    power.CanExport = true;
                }
                else if (funcBtnNameArray[i] == "发布" && HasPower)
                {
                    power.CanRelease = true;
                }
                else if ((funcBtnNameArray[i] == "改单" || funcBtnNameArray[i] == "单据转换") && HasPower)
                {
                    power.CanUpdSheet = true;
                }
                else if (funcBtnNameArray[i] == "取消" && HasPower)
                {
                    power.CanCancel = true;
                }
                else if (funcBtnNameArray[i] == "短信" && HasPower)
                {
                    power.CanSendMsg = true;
                }
                else if ((funcBtnNameArray[i] == "制卡" || funcBtnNameArray[i] == "批量制卡") && HasPower)
                {
                    power.CanMakeCard = true;
                }
                else if ((funcBtnNameArray[i] == "充值" || funcBtnNameArray[i] == "批量充值") && HasPower)
                {
                    power.CanDeposit = true;
                }
                else if (funcBtnNameArray[i] == "开始送货" && HasPower)
                {
                    power.CanSendBegin = true;
                }
                else if (funcBtnNameArray[i] == "取消送货" && HasPower)
                {
                    power.CanSendCancel = true;
                }
                else if (funcBtnNameArray[i] == "送货完成" && HasPower)
                {
                    power.CanSendComplete = true;
                }
                else if (funcBtnNameArray[i] == "设置" && HasPower)
                {
                    power.CanSettingCol = true;
                }
                else if (funcBtnNameArray[i] == "挂失" && HasPower)
                {
                    power.Canlost = true;
                }
                else if (funcBtnNameArray[i] == "转储" && HasPower)
                {
                    power.CanTransfer = true;
                }
                else if (funcBtnNameArray[i] == "开卡" && HasPower)
                {
                    power.CanOpenCard = true;
                }
                else if (funcBtnNameArray[i] == "恢复" && HasPower)
                {
                    power.Canresume = true;
                }
                else if (funcBtnNameArray[i] == "退卡" && HasPower)
                {
                    power.Canreturn = true;
                }
                else if (funcBtnNameArray[i] == "作废" && HasPower)
                {
                    power.Candestroy = true;
                }
                else if (funcBtnNameArray[i] == "批量制作" && HasPower)
                {
                    power.Canbanchdo = true;
                }
                else if ((funcBtnNameArray[i] == "对账" || funcBtnNameArray[i] == "对账完成") && HasPower)
                {
                    power.CanCheckAccount = true;
                }
                else if (funcBtnNameArray[i] == "操作" && HasPower)
                {
                    power.CanOperate = true;
                }
                else if (funcBtnNameArray[i] == "设置接口" && HasPower)
                {
                    power.CanSetInterface = true;
                }
                else if (funcBtnNameArray[i] == "批量审核" && HasPower)
                {
                    power.CanBatchApprove = true;
                }
                else if (funcBtnNameArray[i] == "红冲" && HasPower)
                {
                    power.CanReverse = true;
                }
                else if (funcBtnNameArray[i] == "手动返还" && HasPower)
                {
                    power.CanManualReturn = true;
                }
                else if (funcBtnNameArray[i] == "打标签" && HasPower)
                {
                    power.CanPasteLabel = true;
                }
                else if (funcBtnNameArray[i] == "分配营业员" && HasPower)
                {
                    power.CanAssignSalesman = true;
                }
                else if (funcBtnNameArray[i] == "发送短信" && HasPower)
                {
                    power.CanSendMessage = true;
                }
                else if (funcBtnNameArray[i] == "提交维修" && HasPower)
                {
                    power.ExecSendBegin = true;
                }
                else if (funcBtnNameArray[i] == "维修中" && HasPower)
                {
                    power.ExecSendCancel = true;
                }
                else if (funcBtnNameArray[i] == "维修完成" && HasPower)
                {
                    power.ExecSendComplete = true;
                }
                else if (funcBtnNameArray[i] == "延期" && HasPower)
                {
                    power.CanDelayDate = true;
                }
                else if (funcBtnNameArray[i] == "批量清除余额" && HasPower)
                {
                    power.CanDepositClear = true;
                }
            }
        }

        /// <summary>
        /// 默认实现了得到权限项
        /// </summary>
        /// <returns></returns>
        protected virtual PowerItem GetLoadPower()
        {
            // Default way to build the flags: it looks up the role's rights for this page's
            // function id, then sets CanPertinent from the same cached list that LoadPower uses.
            string funcId = GetFuncId();
            PowerItem power = GetPowerItemByFuncId(funcId);

            #region 用于判断改功能是否启用财务模式
            // This gives the same result as the check in LoadPower; that later check takes over
            // only when a subclass replaces this method.
            if (getPertinentList().IndexOf("," + funcId + ",") >= 0)
            {
                power.CanPertinent = true;
            }
            else
            {
                power.CanPertinent = false;
            }
            #endregion
            return power;
        }

        /// <summary>
        /// 一个功能的Id是关液控制的主要入口x
        /// </summary>
        /// <returns></returns>
        protected virtual string GetFuncId()
        {
            // Derived controllers override this to return their function id. The base value null
            // is what every lookup in this class receives when a subclass does not override it.
            return null;
        }

        /// <summary>
        /// 表示每一个带有此的ApiController都包含了User属性
        /// </summary>
        public SessUser user { get { return Sess.User; } }

    }

    // PowerItem (权限条目) is built once, as PelmeRa.Web.PowerItem in Share.cs, which holds this
    // file's flags as well.
}
