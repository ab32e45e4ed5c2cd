/*
 * Serves dictionary table pick lists by reading a DictType from the request parameters and handing
 * the lookup on, with the field value as the search key.
 */
namespace PelmeRa.Web.Controllers.Pick
{
    public class DictTablePickController : PelmeRa.Web.Controllers.Page.PickController<PelmeRa.Model.DictTable>
    {
        protected override object OnGetData(ZalvoRa.Core.EntityParams ps)
        {
            string dictType = string.Empty;
            string key = string.Empty;
            if (!ZalvoRa.Core.BaseUtil.IsEmpty(ps.FieldValue))
            {
                key = ZalvoRa.Core.BaseUtil.VarToStr(ps.FieldValue);
            }
            // Later DictType entries overwrite earlier ones, and a Param that is not a JObject
            // makes the cast throw.
            if (ps.Param != null)
            {
                foreach (var pair in (Newtonsoft.Json.Linq.JObject)ps.Param)
                {
                    if (pair.Key == "DictType")
                    {
                        dictType = ZalvoRa.Core.BaseUtil.VarToStr(pair.Value);
                    }
                }
            }
            if (!ZalvoRa.Core.BaseUtil.IsEmpty(dictType))
            {
                return PelmeRa.Bll.DataBiz<PelmeRa.Bll.DictBiz>.Proxy.GetDictTableList(dictType, key);
            }
            // Without a DictType, no lookup is made and null is returned.
            return null;
        }
    }
}
