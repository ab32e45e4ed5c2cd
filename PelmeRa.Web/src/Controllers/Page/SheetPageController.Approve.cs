/*
 * Approves a record from a dynamic payload: an unsaved entity is deserialized and validated first,
 * and a failed validation returns early with the entity attached. Otherwise the action is logged,
 * and approval goes to OnEvtatixApprove for entity Type "YH" or to OnApprove for anything else.
 */
using ElleRio;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Page
{
    public partial class SheetPageController<T> : ListPageController<T> where T : LanteTec.Model.Entity
    {
        [AcceptVerbs("Get", "Post")]
        public ObjResult DoApprove(dynamic obj)
        {
            var result = new ObjResult();
            string id = obj.id;
            // The flag is read only for Type "YH"; other types leave it false.
            bool isEvtatixApprove = false;
            if (obj.entity != null && obj.entity.Type == "YH")
            {
                isEvtatixApprove = obj.entity.IsEvtatixApprove;
            }
            // A missing isSaved counts as unsaved, so any entity sent is validated.
            bool isSaved = obj.isSaved == null ? false : obj.isSaved;
            if (!isSaved && obj.entity != null)
            {
                T data = JsonConvert.DeserializeObject<T>(obj.entity.ToString(),GlobalConfiguration.Configuration.Formatters.JsonFormatter.SerializerSettings);
                result = OnValidate(data);
                if (result.Status==0)
                {
                    result.Data = data;
                    return result;
                }
            }
            // Logging exceptions are swallowed so they never stop the approval.
            try
            {
                string Type   = obj.PageName == null ? "" : obj.PageName.Value;
                string action = string.Format("审核{0}{1}", Type, id);
                Share.LogAction(Type, action, "", "");
            }
            catch (Exception) { }
            if (obj.entity != null && obj.entity.Type == "YH")
            {
                result = OnEvtatixApprove(id, isEvtatixApprove);
            }
            else
            {
                result = OnApprove(id);
            }
            // A Code of "666" always yields Status 0, whatever Status the approval method set.
            if (result.Code == "666")
            {
                result.Status = 0;
            }
            return result;
        }
    }
}
