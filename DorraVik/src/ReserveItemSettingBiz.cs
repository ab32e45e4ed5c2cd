/*
 * Forwards a branch's reserve-item settings calls to ReserveItemSettingDao, creating a new DAO for
 * each call. It loads the items either as a list or as a table, and saves an edited table back.
 */
using System.Collections.Generic;
using JalnoVo;
using System.Data;
using MiraRen;

namespace DorraVik
{
    public class ReserveItemSettingBiz
    {
        public List<Item> LoadAll(string branchId)
        {
            ReserveItemSettingDao dao = new ReserveItemSettingDao();
            return dao.LoadAll(branchId);
        }

        public bool Save(DataTable tab,string BranchId)
        {
            ReserveItemSettingDao dao = new ReserveItemSettingDao();
            return dao.Save(tab,BranchId);
        }

        public DataTable GetItemTable(string BranchId)
        {
            ReserveItemSettingDao dao = new ReserveItemSettingDao();
            return dao.GetItemTable(BranchId);
        }
    }
}
