/*
 * Builds the recipient list for a text message and sends the message to each one. Recipients come
 * from ids of members, customers, operators, suppliers or salespeople: GetDataFromIds loads a ';'
 * list for one kind, and OnGetDataById builds a single member row as a DataTable. Send first
 * checks the text and the recipient list. It then checks the organisation's SMS permission flag
 * and message balance, and hands each recipient to MsgToTempBiz. Each path fills the same six
 * fields, which GetTable lists as columns.
 */
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Web.Models;
using PelmeRa.Model.SMS;
using PelmeRa.Bll.SMS;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using System.Data;

namespace PelmeRa.Web.Controllers.Vip
{
    /// <summary>
    ///短信发送
    /// </summary>
	public class MessageSendController :PelmeRa.Web.Controllers.Page.SheetPageController<MsgToTemp> 
	{

        #region Api 相关设置

        /// <summary>
        /// Supplies the function code that the sheet-page base class asks for.
        /// </summary>
        protected override string GetFuncId()
        {
            return "1404";
        }

        #endregion

        #region Api Action

        /// <summary>
        /// 重写根据ID 获取单据信息，以对象的形式呈现
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // The id is read from the query; the sheet type comes from the request body.
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            var dt = GetTable();
            dt = GetItemBySheetType(dt, sheetType, id, param);
            return dt;
        }

        /// <summary>
        /// Adds one row for the member with the given id to the table from GetTable. Recipient type
        /// "1" marks it as a member.
        /// </summary>
        protected DataTable GetItemBySheetType(DataTable dt, string sheetType,string id,dynamic param)
        {
            string itemId = param.ItemId;
            DataRow dataRowNew = dt.NewRow();
            VipM vipM= VipMBiz.Proxy.Load(id);
            dataRowNew["Msg_ID"] = "1";
            dataRowNew["Msg_To_TypeId"] = "1";
            dataRowNew["Msg_To_Type"] = "会员";
            dataRowNew["Msg_To_Id"] = vipM.Id;     //自编号
            dataRowNew["Msg_To_Name"] = vipM.Name;     //姓名
            dataRowNew["Msg_To"] = vipM.Mobile;        //手机
            dt.Rows.Add(dataRowNew);
            return dt;
        }

        /// <summary>
        /// 获取信息列表通过编号字符串
        /// </summary>
        [HttpPost]
        public ObjResult GetDataFromIds(SendMsg entity)
        {

            // Status stays 0 unless at least one recipient was built.
            ObjResult res = new ObjResult() { Status = 0, Msg = "" };
            List<MsgToTemp> entityList = new List<MsgToTemp>();

            entityList = GetItemBySheetType(entity.Ids, entity.sType);

            if (entityList != null && entityList.Count > 0)
            {
                res.Status = 1;
                res.Data = entityList;
            }
            return res;
        }

        /// <summary>
        /// 发送短信
        /// </summary>
        [HttpPost]
        public ObjResult Send(SendMsg entity)
        {
            ObjResult res = new ObjResult() { Status = 0, Msg = "" };
            // Whitespace-only text is trimmed to empty and refused below.
            string msgTxt = entity.Describe.Trim();

            if (string.IsNullOrEmpty(msgTxt))
            {
                res.Msg = "短信内容不能为空。";
                return res;
            }

            if (entity.Details.Count < 1)
            {
                res.Msg = "接收人不能为空。";
                return res;
            }

            // "0" means not registered and "2" means not enough balance. Any other value lets
            // sending go on.
            string allow = SysSettingBiz.Proxy.LoadByKey("Sms_AllowSend_Flag", Sess.User.OrganNo).Value;
            if (allow == "0")
            {
                res.Msg = "短信平台未注册，不能发送短信。";
                return res;
            }
            if (allow == "2")
            {
                res.Msg = "短信平台余额不足，不能发送短信。";
                return res;
            }

            string balance = SysSettingBiz.Proxy.LoadByKey("Sms_Balance_Amt", Sess.User.OrganNo).Value;
            // Each recipient counts as one message against the stored balance. With balance "50",
            // 60 recipients are refused.
            if (entity.Details.Count > BaseUtil.VarToInt(balance))
            {
                res.Msg = "接收人过多，余额不足不能发送短信。";
                return res;
            }

            // One call per recipient with the same text, the recipient's id, type, number and the
            // current user's ID.
            foreach (var item in entity.Details)
            {
                MsgToTempBiz.Proxy.isSendMessageGroup(msgTxt, item.Msg_To_Id.ToString(), item.Msg_To_TypeId.ToString(), item.Msg_To.ToString(), Sess.User.ID);
                
            }
            // Status 1 is set once the loop has passed every recipient on.
            res.Status = 1;
            return res;
        }

        #endregion
        /// <summary>
        /// Splits Ids on ';' and skips empty parts, so "A;B;" loads A and B. sType picks the source
        /// and type code: "SM" members 1, "MS" customers 5, "smo" operators 2, "smp" suppliers 4,
        /// "sms" operators labelled as salespeople 3. Codes are case-sensitive; any other value
        /// gives an empty list.
        /// </summary>
        protected List<MsgToTemp> GetItemBySheetType(string Ids, string sType)
        {
            List<MsgToTemp> arrMessageTo = new List<MsgToTemp>();//先定义一个list
            string[] arrIds = Ids.Split(';');//分割出id
            if (arrIds == null || arrIds.Length == 0)
            {
                return arrMessageTo;
            }
               
            if (sType == "SM")
            {
                foreach (var item in arrIds)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        VipM rowVip = VipMBiz.Proxy.Load(item);
                        MsgToTemp newMessage = new MsgToTemp();
                        newMessage.Msg_ID = "1";
                        newMessage.Msg_To_TypeId = "1";
                        newMessage.Msg_To_Type = "会员";
                        newMessage.Msg_To_Id = rowVip.Id;
                        newMessage.Msg_To_Name = rowVip.Name;
                        newMessage.Msg_To = rowVip.Mobile;
                        arrMessageTo.Add(newMessage);
                    }
                }   
            }
            if (sType == "MS")
            {
                foreach (var item in arrIds)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        Customer rowVip = CustomerBiz.Proxy.Load(item);
                        MsgToTemp newMessage = new MsgToTemp();
                        newMessage.Msg_ID = "1";
                        newMessage.Msg_To_TypeId = "5";
                        newMessage.Msg_To_Type = "客户";
                        newMessage.Msg_To_Id = rowVip.Id;
                        newMessage.Msg_To_Name = rowVip.Name;
                        newMessage.Msg_To = rowVip.Mobile;
                        arrMessageTo.Add(newMessage);
                    }
                }
            }
            if (sType == "smo")
            {
                foreach (var item in arrIds)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        Operator rowVip = OperatorBiz.Proxy.Load(item);
                        MsgToTemp newMessage = new MsgToTemp();
                        newMessage.Msg_ID = "1";
                        newMessage.Msg_To_TypeId = "2";
                        newMessage.Msg_To_Type = "操作员";
                        newMessage.Msg_To_Id = rowVip.Id;
                        newMessage.Msg_To_Name = rowVip.Name;
                        newMessage.Msg_To = rowVip.Mobile;
                        arrMessageTo.Add(newMessage);
                    }
                }
            }
            if (sType == "smp")
            {
                foreach (var item in arrIds)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        Supplier rowVip = SupplierBiz.Proxy.Load(item);
                        MsgToTemp newMessage = new MsgToTemp();
                        newMessage.Msg_ID = "1";
                        newMessage.Msg_To_TypeId = "4";
                        newMessage.Msg_To_Type = "供应商";
                        newMessage.Msg_To_Id = rowVip.Id;
                        newMessage.Msg_To_Name = rowVip.Name;
                        newMessage.Msg_To = rowVip.Mobile;
                        arrMessageTo.Add(newMessage);
                    }
                }
            }
            if (sType == "sms")
            {
                foreach (var item in arrIds)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        Operator rowVip = OperatorBiz.Proxy.Load(item);
                        MsgToTemp newMessage = new MsgToTemp();
                        newMessage.Msg_ID = "1";
                        newMessage.Msg_To_TypeId = "3";
                        newMessage.Msg_To_Type = "营业员";
                        newMessage.Msg_To_Id = rowVip.Id;
                        newMessage.Msg_To_Name = rowVip.Name;
                        newMessage.Msg_To = rowVip.Mobile;
                        arrMessageTo.Add(newMessage);

                    }
                }
            }
            return arrMessageTo;
        }
       
        /// <summary>
        /// Column names match the MsgToTemp fields so rows and objects carry the same data.
        /// </summary>
        protected DataTable GetTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Msg_ID");
            dt.Columns.Add("Msg_To_TypeId");
            dt.Columns.Add("Msg_To_Type");
            dt.Columns.Add("Msg_To_Id");
            dt.Columns.Add("Msg_To_Name");
            dt.Columns.Add("Msg_To");
            return dt;
        }

        
    }

    /// <summary>
    /// Request body: Details and Describe feed Send, while Ids (';'-separated) and sType feed
    /// GetDataFromIds.
    /// </summary>
    public class SendMsg
    {

        public List<MsgToTemp> Details;

        public string Describe;

        public string Ids;

        public string sType;


    }
    

}
