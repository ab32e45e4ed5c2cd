using System.Collections.Generic;
using JalnoVo;
using MiraRen;
using Newtonsoft.Json;

namespace DorraVik
{
    /// <summary>
    /// Pass-through to PosCookScopeDao. ScopeId and printType are forwarded unchanged.
    /// </summary>
    public class PosCookScopeBLL
    {
        public List<PosCookScopeEntry> LoadPosCookScope(string ScopeId)
        {
            List<PosCookScopeEntry> PosCookScopeEntryList = new PosCookScopeDao().LoadPosCookScope(ScopeId);
            return PosCookScopeEntryList;
        }

        public bool SavePosCookScope(List<string> itemIdList, string printType)
        {
            PosCookScopeDao dao = new PosCookScopeDao();
            return dao.SavePosCookScope(itemIdList, printType);
        }
    }
}
