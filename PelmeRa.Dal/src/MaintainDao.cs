/*
 * Looks up the display name of a maintenance sheet's status by joining Maintain.SheetFlag to the
 * SheetFlag_Pm entries of DictTable, and returns the scalar converted by BaseUtil.VarToStr.
 */
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    public class MaintainDao : BaseDao
    {
        /// <summary>
        /// 取得单据状态的名称
        /// </summary>
        /// <param name="Id">单据编号</param>
        public string getFlagName(string Id)
        {
            //维修服务单
            string strSql= "select y.Name as SheetFlagName from Maintain ";
            strSql+="left join (select OptionId as Id, OptionName as Name from DictTable ";
            // The left join keeps the sheet row even when its flag has no dictionary entry; the
            // name is then null.
            strSql+="where DictType = 'SheetFlag_Pm') y on y.Id = Maintain.SheetFlag  where Maintain.Id=@Id";
            return BaseUtil.VarToStr(Context.GetScalar(strSql, new SqlParameter[] { new SqlParameter("@Id", Id ?? "") }));
        }
    }
}
