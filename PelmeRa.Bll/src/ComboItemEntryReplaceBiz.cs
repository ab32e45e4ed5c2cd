/*
 * Deletes the replacement rows of one combo entry, found by combo id and entry id.
 */
using ZalvoRa.Core;
using LanteTec.Dal;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Dal;
using PelmeRa.Dal.BaseInfo;

namespace PelmeRa.Bll
{
	public class ComboItemEntryReplaceBiz : EntityBiz<ComboItemEntryReplaceBiz, ComboItemEntryReplace>
	{
        public virtual void DeleteByEntryId(string ComboId, string entryId)
        {
            Get<ComboItemEntryReplaceDao>().DeleteByEntryId(ComboId, entryId);
        }
	}
}
