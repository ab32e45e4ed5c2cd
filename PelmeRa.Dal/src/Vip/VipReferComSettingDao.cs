/*
 * Reads and clears the settings in VipReferComSetting. GetAllReferComSetting returns each row's
 * ReferSeries and IntegralComRate, and DeleteReferCom removes all rows at once.
 */
using System.Data;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;


namespace PelmeRa.Dal.Vip
{
    public class VipReferComSettingDao : BaseDao
    {
        public IDataReader GetAllReferComSetting()
        {
            string sql = @"select ReferSeries,IntegralComRate from VipReferComSetting";

            return Context.GetRecordReader(sql);
        }

        public void DeleteReferCom()
        {
            Context.Execute("delete from VipReferComSetting ");
        }
    }
}
