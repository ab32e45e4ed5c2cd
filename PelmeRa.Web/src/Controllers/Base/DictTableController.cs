/*
 * Backs a tree-paged editor for dictionary options, each identified by a dictionary type
 * (DictType) and an option code. Tree data comes from DictionaryBiz.Proxy.ListForTree, filtered by
 * the current user's MultiVersion_Type. Grid filtering is built as SQL fragments appended to a
 * criterion string. New entries take their DictType from the session request's ParentId. Saves and
 * deletes go through validators that return an ObjResult with Status 0 on failure and 1 on
 * success.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Bll.BaseInfo;
using ZalvoRa.Core;
using System.Text;

namespace PelmeRa.Web.Controllers.Base
{
    public class DictTableController : TreePageController<Dictionary>
    {
        protected override string GetFuncId()
        {
            return "0105";
        }

        protected override void OnSaveEntity(Dictionary entity)
        {
        }

        protected override string OnTreeFilter(dynamic obj)
        {
            string Cri = "";
            // When ParentId is missing or is the "SysDictionary" root, the filter falls back to a
            // fixed list of six dictionary types; otherwise it narrows to the selected type.
            if (obj.ParentId != null && obj.ParentId.Value != "SysDictionary")
            {
                if (obj.ParentId.Value != "")
                {
                    // The selected type is formatted by SqlUtil.GetSQLValue before it is
                    // concatenated; an empty ParentId adds no type condition.
                    Cri += " and a.DictType = " + SqlUtil.GetSQLValue((string)obj.ParentId.Value);
                }
                // Unless the user's MultiVersion_Type is "C", the colour and size dictionaries are
                // hidden both as types and as option codes.
                if (Sess.User.MultiVersion_Type != "C")
                {
                    Cri += " and a.DictType not in( 'DressColour','DressSize' ) and a.OptionId not in( 'DressColour','DressSize')";
                }
            }else{
                Cri+="  and a.DictType in('POSReturn','PurchaseReturn','DeliveryReturn','StockAdjustReason','VisitType','ExpressCompany')";
            }
            return Cri;
        }

        public override System.Data.DataTable GetTreeData(string id)
        {
            return DictionaryBiz.Proxy.ListForTree(Sess.User.MultiVersion_Type,id);
        }

        public override System.Data.DataTable GetTreeData(object obj)
        {
            return DictionaryBiz.Proxy.ListForTree(Sess.User.MultiVersion_Type,"");
        }

        protected override object OnLoadPage(Dictionary entity)
        {
            // The page loads with the full tree, requested with the id "ALL".
            return new DJ<System.Data.DataTable>(DictionaryBiz.Proxy.ListForTree(Sess.User.MultiVersion_Type,"ALL"));
        }

        protected override void OnNewEntity(Dictionary entity)
        {
            var requestData = Global.ExtSessions.Request(this);
            if (requestData != null && requestData.ParentId!=null)
            {
                entity.DictType = requestData.ParentId;
            }
        }

        protected override ObjResult OnValidate(Dictionary entity)
        {
            ObjResult Result = new ObjResult();
            // Status starts at 0 so every early return reports failure.
            Result.Status = 0;
            // Duplicate checks run only for new entries: first the code within its type (skipped
            // when DictType is empty), then the name.
            if (entity.IsNewEntity)
            {//验证代码是否有重码
                if (!string.IsNullOrEmpty(entity.DictType) &&
                    DictionaryBiz.Proxy.Check(entity.DictType, BaseUtil.VarToStr(entity.OptionId)) == 1)
                {//重码
                    Result.Msg = "编码已经存在。";
                    return Result;
                }
                if (DictionaryBiz.Proxy.IsExistName(entity.DictType, entity.OptionId, BaseUtil.VarToStr(entity.OptionName)))
                {
                    Result.Msg = "名称已经存在。";
                    return Result;
                }
            }

            // For the "Property" type the name check also runs on edits.
            if (entity.DictType == "Property" && DictionaryBiz.Proxy.IsExistName(entity.DictType, BaseUtil.VarToStr(entity.OptionId), BaseUtil.VarToStr(entity.OptionName)))
            {
                Result.Msg = "机构属性名称已存在。";
                return Result;
            }

            if (entity.OptionId.Length > 4)
            {
                Result.Msg = "编码长度不能超过4位字符。";
                return Result;
            }
            // Length is counted in GB2312 bytes, where a Chinese character takes 2 bytes, so "红色"
            // counts as 4 and the limit allows 10 Chinese or 20 ASCII characters.
            if (Encoding.GetEncoding("gb2312").GetBytes(BaseUtil.VarToStr(entity.OptionName)).Length > 20)
            {
                Result.Msg = "名称长度不能超过20位字符（10个汉字）。";
                return Result;
            }

            Result.Status = 1;
            return Result;
        }

        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult Result = new ObjResult { Status = 0, Msg = "" };
            string Msg;
            // CheckDelete supplies the message returned when a delete is refused.
            if (!DictionaryBiz.Proxy.CheckDelete(id, out Msg))
            {
                Result.Msg = Msg;
                return Result;
            }
            //返回成功标识

            Result.Status = 1;
            return Result;
        }


    }
}
