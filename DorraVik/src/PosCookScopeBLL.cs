/*
 * Hands cook-scope loads and saves to a new PosCookScopeDao on each call and keeps no state
 * between calls.
 */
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
            return new PosCookScopeDao().LoadPosCookScope(ScopeId);
        }

        public bool SavePosCookScope(List<string> itemIdList, string printType)
        {
            PosCookScopeDao dao = new PosCookScopeDao();
            // Nothing is caught here, so a DAO exception goes straight to the caller.
            return dao.SavePosCookScope(itemIdList, printType);
        }
    }
}
