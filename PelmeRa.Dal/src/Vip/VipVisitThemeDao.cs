/*
 * Finds the smallest unused four-digit visit theme id.
 */
#region Using

using System.Data.SqlClient;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion

namespace PelmeRa.Dal.Vip
{
    /// <summary>
    /// VipVisitTheme 的摘要说明。
    /// </summary>
    public class VipVisitThemeDao : BaseDao
    {
        #region 扩展接口
        public string GetNewId()
        {
            string newId  = string.Empty;
            // Numbers the rows of a syscolumns cross join into codes 0001 to 9999, padded by range
            // so that 5 gives '0005' and 42 gives '0042'. It drops codes already used as a
            // VipVisitTheme Id and takes the MIN of the rest. Because every code has four digits,
            // the text minimum equals the numeric minimum. When all codes are taken, MIN yields
            // null.
            string strSql = " select MIN(t.code) from "
                          + " (select top 9999 code=case when ROW_NUMBER() over( order by a.id)<10 "
                          + "                            then '000' + CONVERT(varchar(20),ROW_NUMBER() over( order by a.id)) "
                          + "                            when ROW_NUMBER() over( order by a.id)<100 "
                          + "                            then '00' + CONVERT(varchar(20),ROW_NUMBER() over( order by a.id))"
                          + "                            when ROW_NUMBER() over( order by a.id)<1000 "
                          + "                            then '0' + CONVERT(varchar(20),ROW_NUMBER() over( order by a.id))"
                          + "                            else CONVERT(varchar(20),ROW_NUMBER() over( order by a.id)) end"
                          + "                       from syscolumns a,syscolumns b) t"
                          + "                      where not exists"
                          + "                            (select * from VipVisitTheme where code=Id) ";

            // The scalar is converted with BaseUtil.VarToStr before it is returned.
            return BaseUtil.VarToStr(Context.GetScalar(strSql));
        }
        #endregion
    }
}
