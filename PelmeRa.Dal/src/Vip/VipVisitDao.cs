/*
 * Removes the visit records of one VIP under one visit theme, and reports whether any visit still
 * refers to a theme.
 */
#region Using

using System.Data.SqlClient;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion

namespace PelmeRa.Dal.Vip
{
    /// <summary>
    /// VipVisitDao 的摘要说明。
    /// </summary>
    public class VipVisitDao : BaseDao
    {
        #region 扩展接口
        public void DeleteByIds(string VisitThemeId, string VipId)
        {
            // Both keys must match, so only that VIP's visits under that theme are removed and
            // other VIPs' visits stay.
            string sql = " delete from VipVisit"
                       + " where VisitThemeId = @VisitThemeId"
                       + " and VipId = @VipId";
            SqlParameter[] parms = { new SqlParameter("@VisitThemeId", VisitThemeId ?? string.Empty),
                                     new SqlParameter("@VipId", VipId ?? string.Empty) };
            Context.Execute(sql, parms);
        }

        /// <summary>
        /// 根据主题增删单据的时候，验证是否存在利用该主题回访的单据。
        /// </summary>
        /// <param name="VisitThemeId"></param>
        /// <returns></returns>
        public bool IsExistsUse(string VisitThemeId)
        {
            string sql = " select count(1) from VipVisit where VisitThemeId = @VisitThemeId";
            SqlParameter[] parms = { new SqlParameter("@VisitThemeId", VisitThemeId ?? string.Empty) };

            // A count of one or more visits using the theme returns true, and zero returns false.
            if (BaseUtil.VarToInt(Context.GetScalar(sql, parms)) <= 0)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
