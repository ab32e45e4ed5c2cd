/*
 * Reads a promotion's effect flag and its begin and end dates as strings by Id, and expires ended
 * promotions in bulk.
 */
using System.Linq;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    public class PromotionDao:BaseDao
    {
        public string getEffectFlag(string Id)
        {
            //返回有效标记
            string sql = "select EffectFlag from Promotion  where Id=@Id";
            return BaseUtil.VarToStr(this.Context.GetScalar(sql, new SqlParameter("@Id", Id ?? "")));
        }

        public void UpEffectFlag()
        {
            //更新促销方案的有效标志
            string sql = "if exists(select id,effectflag from  Promotion where enddate<getdate())"
                      +  " begin"
                      +  " update Promotion set effectflag='0' where effectflag='1' and id in(select id from  Promotion where enddate<getdate())"
                      +  " end";
            this.Context.Execute(sql);
        }

        public string getBeginDate(string Id)
        {
            //返回促销开始时间
            string sql = "select BeginDate from Promotion  where Id=@Id";
            return BaseUtil.VarToStr(this.Context.GetScalar(sql, new SqlParameter("@Id", Id ?? "")));
        }

        public string getEndDate(string Id)
        {
            //返回促销结束时间
            string sql = "select Enddate from Promotion  where Id=@Id";
            return BaseUtil.VarToStr(this.Context.GetScalar(sql, new SqlParameter("@Id", Id ?? "")));
        }
    }
}
