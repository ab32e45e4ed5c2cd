using System.Collections.Generic;
using JalnoVo;
using MiraRen;
using System.Windows.Forms;
using Quanerel.Core;
using System.Management;
using System.Security.Principal;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace DorraVik
{
    /// <summary>
    /// Thin pass-through layer: each method creates a fresh EvtatixRetailDao per call, so no DAO state
    /// is shared between calls or threads.
    /// </summary>
    public class EvtatixRetailBLL
    {
        public bool InsertEvtatixRetail(EVTATIXRetail xddretail)
        {
            EvtatixRetailDao xddretaildao = new EvtatixRetailDao();
            return xddretaildao.InsertEvtatixRetail(xddretail);
        }
        public int UpdateSheetStatus(string Id, string Status)
        {
            EvtatixRetailDao xddretaildao = new EvtatixRetailDao();
            return xddretaildao.UpdateSheetStatus(Id, Status);
        }
        /// <summary>
        /// Sheet_status is always passed; the other filters default to empty strings rather than
        /// null and are handed to the DAO unchanged.
        /// </summary>
        public List<EVTATIXRetail> GetEvtatixRetailList(string Sheet_status, string id = "", string BeginDate = "", string EndDate = "", string txtFilter = "")
        {
            EvtatixRetailDao EvtatixRetailDao = new EvtatixRetailDao();
            return EvtatixRetailDao.GetEvtatixRetailList(Sheet_status, id, BeginDate, EndDate, txtFilter);
        }
        public List<EVTATIXRetailEntry> GetEvtatixRetailEntryList(string id)
        {
            EvtatixRetailDao EvtatixRetailDao = new EvtatixRetailDao();
            return EvtatixRetailDao.GetEvtatixRetailEntryList(id);

        }
        /// <summary>
        /// Looks up by retailId; GetEVTATIXRetailById below looks up by id through a separate DAO
        /// method, so the two are not interchangeable.
        /// </summary>
        public EVTATIXRetail GetEVTATIXRetail(string retailId)
        {
            EvtatixRetailDao EvtatixRetailDao = new EvtatixRetailDao();
            return EvtatixRetailDao.GetEVTATIXRetail(retailId);
        }
        public bool InsertEvtatixItemMap(EvtatixItemMap entity)
        {
            EvtatixRetailDao xddretaildao = new EvtatixRetailDao();
            return xddretaildao.InsertEvtatixItemMap(entity);
        }
        /// <summary>
        /// Returns a list, so one evtatixItemId can map to several entries or none.
        /// </summary>
        public List<EvtatixItemMap> GetEvtatixItemMap(string evtatixItemId)
        {
            EvtatixRetailDao xddretaildao = new EvtatixRetailDao();
            return xddretaildao.GetEvtatixItemMap(evtatixItemId);
        }
        /// <summary>
        /// 加载外卖支付方式
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> loadEvtatixPayMent()
        {
            EvtatixRetailDao xddretaildao = new EvtatixRetailDao();
            return xddretaildao.loadEvtatixPayMent();
        }
        public EVTATIXRetail GetEVTATIXRetailById(string id)
        {
            return new EvtatixRetailDao().GetEVTATIXRetailById(id);
        }
    }
}
