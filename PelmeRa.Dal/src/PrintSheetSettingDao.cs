/*
 * Reads ContentFontSize from PrintSheetSetting with no where clause and converts the scalar
 * through BaseUtil.VarToInt.
 */
using System.Linq;
using ZalvoRa.Core;
using LanteTec.Dal;
using System.Data.SqlClient;

namespace PelmeRa.Dal
{
    public class PrintSheetSettingDao : BaseDao
    {
        public int GetFontSize()
        {
            string strSQL = "select ContentFontSize from PrintSheetSetting";
            return BaseUtil.VarToInt(this.Context.GetScalar(strSQL));
        }
    }
}
