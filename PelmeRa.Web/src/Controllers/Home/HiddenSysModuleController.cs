/*
 * Serves the module list for a hide/show screen and saves each module's hidden flag in bulk.
 * GetSysModule lists modules ordered by Sort, leaving out ids 17 and 19. save splits the posted
 * list by HiddenFlag into two quoted id lists and issues one update per non-empty group.
 */
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;
using BelneFen;
namespace PelmeRa.Web.Controllers.Home
{
    [RequestAuthorize]
    public class HiddenSysModuleController : ApiController
    {
        [HttpGet]
        public dynamic GetSysModule()
        {
           var modules=  EntityBiz<SysModuleBiz, SysModule>.Proxy.ListByParams(new EntityParams { OrderBy="Sort",SqlFilter="a.Id not in('17','19')"});

           return new
           {
               list =modules
           };
        }
        [HttpPost]
        public dynamic save(dynamic obj) {
            ObjResult result = new ObjResult() { Status=1,Msg=""};
            // The posted SysModuleList is turned back into JSON text and parsed into typed
            // entities; this runs outside the try block, so a parse error is not turned into
            // Status 0.
            var SysModuleList = JsonConvert.DeserializeObject<List<SysModule>>(obj.SysModuleList.ToString());
            string shownIds = "";
            string hiddenIds = "";

            foreach (var lmt in SysModuleList) {

                if (lmt.HiddenFlag)
                {
                    // Each id is wrapped in single quotes with inner quotes doubled and prefixed
                    // by a comma, e.g. ids 3 and 5 give ",'3','5'"; Substring(1) later drops the
                    // leading comma.
                    hiddenIds += ",'" + Convert.ToString((object)lmt.Id).Replace("'", "''") + "'";
                }
                else { 
                    shownIds += ",'" + Convert.ToString((object)lmt.Id).Replace("'", "''") + "'";
                }
            }
            try
            {
                // A length above 1 means at least one id was appended; an empty group sends no
                // update.
                if (shownIds.Length > 1)
                {
                    EntityBiz<SysModuleBiz, SysModule>.Proxy.UpdateSysModuleHiddenFlag("0",shownIds.Substring(1)) ;
                }
                if (hiddenIds.Length > 1)
                {
                    EntityBiz<SysModuleBiz, SysModule>.Proxy.UpdateSysModuleHiddenFlag("1", hiddenIds.Substring(1));
                }

            }catch(Exception ex){
                // A failure in either update returns Status 0 with the exception message; this
                // method does nothing to undo an update that already succeeded.
                result.Status = 0;
                result.Msg = ex.Message;
            }
            return result;
        
        }

    }
}
