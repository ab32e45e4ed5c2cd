/*
 * Maintains follow-up visit themes as a sheet page. It filters the list by id, name and effect
 * flag, validates name and memo length, and on save assigns ids to a new theme and its key points.
 * Once any visit record uses a theme, saving keeps its key points and restores the visit type
 * captured at load, so the type cannot change after use. That depends on OnLoadEntity copying
 * VisitType into VisitTypeOld before OnSaveEntity runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using ZalvoRa.Core;
using LanteTec.Bll;
using PelmeRa.Model;
using PelmeRa.Bll;
using System.Web.Http;
using PelmeRa.Model.Vip;
using PelmeRa.Bll.Vip;
using PelmeRa.Web.Models;
using System.Data;
using Newtonsoft.Json.Linq;
using PelmeRa.Bll.DictTable;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Vip
{
    public class VipVisitThemeController : SheetPageController<PelmeRa.Model.Vip.VipVisitTheme>
    {

        protected override string GetFuncId()
        {
            return "0630";
        }

        /// <summary>
        /// Same " 1=1 " plus appended AND-clause scheme as the visit list. Id and Name use
        /// AndQDoubleLike, EffectFlag uses AndQSame, and other keys are ignored.
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            string VarSqlFilter = " 1=1  ";
            if (obj != null)
            {
                foreach (KeyValuePair<string, JToken> kv in (JObject)obj)
                {
                    if (kv.Key == "Id")
                    {
                        SqlUtil.AndQDoubleLike(ref VarSqlFilter, "a.Id", BaseUtil.VarToStr(kv.Value));
                    }
                    else if (kv.Key == "Name")
                    {
                        SqlUtil.AndQDoubleLike(ref VarSqlFilter, "a.Name", BaseUtil.VarToStr(kv.Value));
                    }
                    else if (kv.Key == "EffectFlag")
                    {
                        SqlUtil.AndQSame(ref VarSqlFilter, "a.EffectFlag", BaseUtil.VarToStr(kv.Value));
                    }
                }
            }
            return VarSqlFilter;
        }

        protected override System.Object OnLoadPage(PelmeRa.Model.Vip.VipVisitTheme entity)
        {
            DataTable visitType = DictTableBiz.Proxy.GetDict("VisitType", "1=1");
            return new{
                VisitTypeDT = visitType,
            };
        }

        protected override ObjResult OnValidate(VipVisitTheme entity)
        {
            ObjResult result = new ObjResult();

            result.Status = 0;

            if (entity.Name == "")
            {
                result.Msg = "回访主题不能为空。";
                return result;
            }
            if (!LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }
            // A used theme still passes with Status 1. The message warns that OnSaveEntity will
            // discard type and key-point changes.
            if (!entity.IsNewEntity && VipVisitBiz.Proxy.IsExistsUse(entity.Id))
            {
                result.Msg = "主题已经被使用，无法更改回访类型、回访要点。";
                result.Status = 1;     //这里不是出错
                return result;
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Counts GB2312 bytes, where a Chinese character takes two bytes and ASCII one. So 50
        /// Chinese characters make 100 bytes and pass at length 100, while 51 make 102 and fail.
        /// Null is measured as BaseUtil.VarToStr gives it.
        /// </summary>
        public static bool LenValidate(string txt, int length)
        {
            if (System.Text.Encoding.GetEncoding("gb2312").GetBytes(BaseUtil.VarToStr(txt)).Length > length)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        protected override void OnNewEntity(PelmeRa.Model.Vip.VipVisitTheme entity)
        {
            // A new theme starts blank and effective.
            entity.Name = "";
            entity.EffectFlag = true;
            entity.Memo = "";
        }

        protected override void OnLoadEntity(PelmeRa.Model.Vip.VipVisitTheme entity)
        {
            // 保存类型
            entity.VisitTypeOld = entity.VisitType;
        }

        protected override void OnSaveEntity(PelmeRa.Model.Vip.VipVisitTheme entity)
        {
            // 新建时才生成新的ID
            if (entity.IsNewEntity)
            {
                entity.Id = VipVisitThemeBiz.Proxy.GetNewId();
            }

            // 如果是修改，但是该主题还没被回访记录使用过，则可以再次修改
            if (entity.IsNewEntity || !VipVisitBiz.Proxy.IsExistsUse(entity.Id))
            {
                if (entity.VipVisitKeyPoints != null && entity.VipVisitKeyPoints.Count > 0)
                {
                    // Old key points of the theme are deleted and recreated with fresh ids. An
                    // empty list skips this, so existing key points stay.
                    VipVisitKeyPointBiz.Proxy.DeleteRow(entity.Id);
                    // Requests exactly as many ids as there are key points, as one ";" separated
                    // string. GetNewId is used when there is a single key point. The ids are
                    // trimmed and handed out in list order.
                    string[] visitKeyPointId = (entity.VipVisitKeyPoints.Count > 1 ?
                         VipVisitKeyPointBiz.Proxy.GetNewIds(entity.VipVisitKeyPoints.Count)
                        : VipVisitKeyPointBiz.Proxy.GetNewId()
                    ).Split(';');
                    int row = 0;
                    foreach (VipVisitKeyPoint visitKeyPoint in entity.VipVisitKeyPoints)
                    {
                        visitKeyPoint.Id = visitKeyPointId[row].Trim();
                        visitKeyPoint.VisitThemeId = entity.Id;
                        row++;
                    }
                }
            }
            else
            {
                // For a theme already in use, the type captured at load overrides whatever the
                // client sent.
                entity.VisitType = entity.VisitTypeOld;
            }

            // Runs last, so the base save sees the new theme id, the key-point ids and the settled
            // type.
            base.OnSaveEntity(entity);
        }

        [HttpGet]
        public object GetDictTypeList()
        {
            return new
            {
                VisitTypeDT = DictTableBiz.Proxy.GetDict("VisitType", "1=1"),
            };
        }

    }
}
