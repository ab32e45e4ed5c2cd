/*
 * Loads the referral commission settings from the base database into a list ordered by ascending
 * ReferSeries. FlowId and IntegralComRate are converted with GetDouble and ReferSeries with
 * GetInt32. An empty table yields an empty list.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using JalnoVo;

namespace MiraRen
{
    public class VipReferComSettingDao : SQLiteHelper
    {
        public VipReferComSettingDao()
        {
            SQLiteHelper.CreateConnectionString_Base();
        }

        public List<VipReferComSetting> List()
        {
            string strSql = "select FlowId,IntegralComRate,ReferSeries from VipReferComSetting ORDER BY ReferSeries; ";

            List<VipReferComSetting> list = new List<VipReferComSetting>();
            // The using block disposes the reader after all rows are read, and also if a
            // conversion throws.
            using (IDataReader myReader = ExecuteReader_Base(strSql, null))
            {
                while (myReader.Read())
                {
                    VipReferComSetting obj = new VipReferComSetting();
                    obj.FlowId = SQLiteHelper.GetDouble(myReader["FlowId"]);
                    obj.IntegralComRate = SQLiteHelper.GetDouble(myReader["IntegralComRate"]);
                    obj.ReferSeries = SQLiteHelper.GetInt32(myReader["ReferSeries"]);

                    list.Add(obj);
                }
            }
            return list;
        }
    }
}
