/*
 * Stores point-multiplier rules in VipMultipleIntegral, where a Type code chooses which columns a
 * row uses. DA rows hold dates and weekday flags, DB rows time ranges, DC rows weekday flags, DD
 * rows Monthday, VC rows VipClsId, and DF and DG rows only IntegralMulti. Each Type has its own
 * delete of all its rows and its own reader. InsertMuDF and InsertMuDG insert a row with the
 * caller's Type and IntegralMulti.
 */
using System;
using System.Data;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;


namespace PelmeRa.Dal.Vip
{
    public class VipMultipleIntegralDao : BaseDao
    {
        public void TrunCateVipMultipleIntegral()
        {
                // Deletes rows of every Type, unlike the Type-specific deletes below.
                Context.Execute("DELETE FROM VipMultipleIntegral WHERE 1=1");
        }

        public void Deleteda()
        {
            Context.Execute("delete from VipMultipleIntegral where Type='DA'");
        }

          public void Deletedb()
        {
            Context.Execute("delete from VipMultipleIntegral where Type='DB'");
        }

          public void Deletedc()
          {
              Context.Execute("delete from VipMultipleIntegral where Type='DC'");
          }

          public void Deletedd()
          {
              Context.Execute("delete from VipMultipleIntegral where Type='DD'");
          }

          public void DeleteVC()
        {
            Context.Execute("delete from VipMultipleIntegral where Type='VC'");
        }


        public IDataReader GetAllVipNames()
        {
            // WeekdayStr is read one character per position, 1 to 7. A position holding '0' gives
            // 'false' and anything else gives 'true', so '1010000' makes WeekdayStr1 and
            // WeekdayStr3 'true' and the rest 'false'. A short or NULL WeekdayStr also gives
            // 'true' for the missing positions, since empty and NULL never equal '0'. The flags
            // come back as the strings 'true' and 'false', not as bits.
            string sql = @"select FlowId,BeginDate,EndDate,
                (case SUBSTRING(WeekdayStr,1,1) when '0' then 'false' else 'true' end)  as WeekdayStr1,
                (case SUBSTRING(WeekdayStr,2,1) WHEN '0' then 'false' else 'true' end)  as WeekdayStr2,
                (case SUBSTRING(WeekdayStr,3,1) WHEN '0' then 'false' else 'true' end)  as WeekdayStr3,
                (case SUBSTRING(WeekdayStr,4,1) WHEN '0' then 'false' else 'true' end)  as WeekdayStr4,
                (case SUBSTRING(WeekdayStr,5,1) WHEN '0' then 'false' else 'true' end)  as WeekdayStr5,
                (case SUBSTRING(WeekdayStr,6,1) WHEN '0' then 'false' else 'true' end)  as WeekdayStr6,
                (case SUBSTRING(WeekdayStr,7,1) WHEN '0' then 'false' else 'true' end)  as WeekdayStr7,
                IntegralMulti from VipMultipleIntegral
                where Type='DA'";

            return  Context.GetRecordReader(sql);
        }
        public IDataReader GetDatetime()
        {
            // DB rows carry BeginTime and EndTime instead of dates or weekday flags.
            string sql = @"select FlowId,BeginTime,EndTime,IntegralMulti from VipMultipleIntegral where Type='DB'";
            return  Context.GetRecordReader(sql);
        }
          public IDataReader Getweek()
          {
              // Same weekday decoding as GetAllVipNames, for DC rows and without dates.
              string sql = @"select FlowId, 
                (case SUBSTRING(WeekdayStr,1,1) when '0' then 'false' else 'true' end)  as WeekdayStr1,
                (case SUBSTRING(WeekdayStr,2,1) WHEN '0' then 'false' else 'true' end)  as WeekdayStr2,
                (case SUBSTRING(WeekdayStr,3,1) WHEN '0' then 'false' else 'true' end)  as WeekdayStr3,
                (case SUBSTRING(WeekdayStr,4,1) WHEN '0' then 'false' else 'true' end)  as WeekdayStr4,
                (case SUBSTRING(WeekdayStr,5,1) WHEN '0' then 'false' else 'true' end)  as WeekdayStr5,
                (case SUBSTRING(WeekdayStr,6,1) WHEN '0' then 'false' else 'true' end)  as WeekdayStr6,
                (case SUBSTRING(WeekdayStr,7,1) WHEN '0' then 'false' else 'true' end)  as WeekdayStr7,
                IntegralMulti from VipMultipleIntegral where Type='DC'";
              return Context.GetRecordReader(sql);
          }
          public IDataReader Getmonth()
          {
              string sql = @"select FlowId,Monthday,
                IntegralMulti from VipMultipleIntegral where Type='DD'";
              return Context.GetRecordReader(sql);
          }
          public IDataReader GetVipCls()
          {
              string sql = @"select FlowId,VipClsId,
                IntegralMulti from VipMultipleIntegral where Type='VC'";
              return Context.GetRecordReader(sql);
          }
          public void DeleteDF()
          {
              Context.Execute("delete from VipMultipleIntegral where Type='DF'");
          }
          public void DeleteDG()
          {
              Context.Execute("delete from VipMultipleIntegral where Type='DG'");
          }
          public string GetAllDF()
          {
              string sql = @"select IntegralMulti from VipMultipleIntegral  where Type='DF'";
              // GetScalar returns the IntegralMulti of the first DF row only; any further DF rows
              // are ignored.
              return BaseUtil.VarToStr(Context.GetScalar(sql));

          }
          public string GetAllDG()
          {
              string sql = @"select IntegralMulti from VipMultipleIntegral  where Type='DG' ";
              // Same single-value read for DG rows.
              return BaseUtil.VarToStr(Context.GetScalar(sql));

          }
          /// <summary>
          /// name is written to IntegralMulti. Type comes from the caller, so the row's kind
          /// depends on that argument, not on the method name.
          /// </summary>
          public void InsertMuDF(string Type, string name)
          {
              string sql = @"insert into VipMultipleIntegral(Type,IntegralMulti) values(@Type,@IntegralMulti)";

              Context.Execute(sql, new SqlParameter("@Type", Type ?? ""), new SqlParameter("@IntegralMulti", name ?? ""));

          }
          /// <summary>
          /// Runs the same insert as InsertMuDF, also with the caller's Type.
          /// </summary>
          public void InsertMuDG(string Type, string name)
          {
              string sql = @"insert into VipMultipleIntegral(Type,IntegralMulti) values(@Type,@IntegralMulti)";

              Context.Execute(sql, new SqlParameter("@Type", Type ?? ""), new SqlParameter("@IntegralMulti", name ?? ""));

          }
          public IDataReader GettwoMonth()
          {
              // Reads Monthday from rows of every Type, not only DD rows.
              string sql = @"select Monthday from VipMultipleIntegral";
              return Context.GetRecordReader(sql);
          }

    }
}
