/*
 * Supplies the SMS template hooks for the shared sheet-page workflow. New templates start with an
 * empty Describe, validation rejects long text, and saving decodes the class key before storing.
 * Loading the page attaches the full SMS parameter list. Two GET actions return a parameter data
 * table or one template by id.
 */
using System.Collections.Generic;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Model.SMS;
using PelmeRa.Bll;
using PelmeRa.Bll.SMS;
using System.Web.Http;
using System.Data;

namespace PelmeRa.Web.Controllers.Vip
{
    public class SmsTemplateController : SheetPageController<SmsTemplate>
    {
        protected override string GetFuncId()
        {
            return "1402";
        }

        protected override void OnLoadEntity(SmsTemplate entity)
        {

        }

        protected override void OnNewEntity(SmsTemplate entity)
        {
            entity.Describe = "";
        }

        protected override ObjResult OnValidate(SmsTemplate entity)
        {
            var result = new ObjResult();
            result.Status = 0;
            // Status stays 0 and the message is set when Describe exceeds 500 characters; exactly
            // 500 passes.
            if (entity.Describe.Length > 500) {
                result.Msg = "模板内容太长不能保存！";
                return result;
            }
            result.Status = 1;
            return result;
        }

        protected override object OnLoadPage(SmsTemplate entity)
        {
            List<SmsParameter> ParameterList = new List<SmsParameter>();

            EntityParams entityParam1 = new EntityParams();
            // The filter 1=1 matches every row, so every SMS parameter is listed.
            entityParam1.SqlFilter = " 1=1 ";
            ParameterList = SmsParameterBiz.Proxy.ListByParams(entityParam1);

            var vo = new
            {
                ParameterList = ParameterList
            };
            return vo;
        }

        protected override ObjResult OnDeleteValidate(string id)
        {
            var result = new ObjResult();
            result.Status = 0;
            result.Msg = "";
            // Deletion is never blocked: Status always ends at 1 with an empty message.
            result.Status = 1;
            return result;
        }

        [HttpGet]
        public ObjResult GetSmsParams(string Id)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;
            DataTable dt = SmsParameterBiz.Proxy.GetSmsParamData(Id);
            // A null table leaves Status at 0 and Data unset.
            if (dt != null) {
                result.Data = dt;
                result.Status = 1;
            }
            return result;
        }

        [HttpGet]
        public object GetSmsTemplate(string Id)
        {
            var st = SmsTemplateBiz.Proxy.Load(Id);
            var vo = new {
                SmsInfo = st
            };
            return vo;
        }

        protected override void OnSaveEntity(SmsTemplate entity)
        {
            // The class id is replaced in place by its decoded string form before the entity is
            // saved.
            entity.SmsTemplateClsId = BaseUtil.DecodeKeyAsStr(entity.SmsTemplateClsId);
        }
    }
}
