/*
 * Reads and updates the Payment table of payment methods. Ids starting with X or T, other than 'T'
 * and 'X' themselves, are treated as child types: the paged list masks their flags,
 * UpdateChildrenInfo writes flags onto the children of a parent, and GetFatherPayInfo reads a
 * parent's flags by its fixed name. Display order is kept in orderNum, which is read as a maximum
 * and by the two ordered lists and written one row at a time.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data;
using System.Data.SqlClient;
namespace PelmeRa.Dal
{
    public class PaymentDao : BaseDao
    {
        /// <summary>
        /// 加载支付
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public IDataReader LoadPayFlag(string value)
        { 
            // value sits inside the IN list as written, so it has to be a comma-separated list of
            // quoted ids. Each row's Name comes back as the trimmed id in brackets followed by the
            // trimmed name.
            string strSql = "select '['+RTRIM(Id)+']'+RTRIM(Name) as Name,RTRIM(Id) as PayFlag from Payment where Id in (" + value + ")";
            return Context.GetRecordReader(strSql);
        }
        public IDataReader LoadPayMent(IPagerInfo info, string strSqlFilter)
        {
            // For ids starting with X or T the hand-in and points flags become '0' and the points
            // label a fixed text; only 'T' itself keeps its own values in these three columns, so
            // 'X' is masked too. VirtualPayFlag is forced to '0' only for ids other than 'T' and
            // 'X'. strSqlFilter follows where directly, so it must be a complete condition, and
            // 'G' is always excluded.
            string strSql = string.Concat(
                @"select case when id='T' then HandInFlag
            when (SUBSTRING(id,1,1)= 'X' or SUBSTRING(id,1,1)= 'T') then '0'  
            else HandInFlag
            end as HandInFlag,
            case when id='T' then VipIntegralFlag
                        when (SUBSTRING(id,1,1)= 'X' or SUBSTRING(id,1,1)= 'T') then '0'  
                        else VipIntegralFlag
                        end as VipIntegralFlag,
             case when id='T' then d.OptionName
                        when (SUBSTRING(id,1,1)= 'X' or SUBSTRING(id,1,1)= 'T') then '不积分'  
                        else d.OptionName
                        end as VipIntegralFlagName,
            Id,Name,Flag,Memo,orderNum,PosFlag,IsshowNo,keyName,CashBoxFlag,RepeatFlag,
            case when (SUBSTRING(id,1,1)= 'X' or SUBSTRING(id,1,1)= 'T') and id not in ('T','X') 
            then '0' else VirtualPayFlag end as VirtualPayFlag,RoundFlag from Payment
            left join DictTable d on Payment.VipIntegralFlag = d.OptionId and d.DictType ='VipIntegralFlag' 
             where ",
            strSqlFilter,
            " and id <> 'G'");
            // The query goes to the top-based pager with the column name Id, and only the
            // converted table returned by Convert is executed, so paging follows info.
            AutoPager ap = new AutoPagerByTop(Context);
            SqlTable table = new SqlTable(strSql, null, "Id");
            table = ap.Convert(table, info);
            return Context.GetRecordReader(table);
        }
        public int getIdByPayment()
        {
            string sql = @"select  top 1 orderNum from Payment order by orderNum desc";
            // Reads only the single highest orderNum, converted to int by BaseUtil.VarToInt.
            return BaseUtil.VarToInt(Context.GetScalar(sql));
        }
        /// <summary>
        /// 查找
        /// </summary>
        /// <returns></returns>
        public IDataReader SelectByPayment()
        {
            // Only methods with PosFlag '1', in ascending orderNum.
            string sql = @"select rtrim(Id) as Id,Name,PosFlag,IsshowNo,keyName,orderNum from Payment where PosFlag='1' order by orderNum asc";
            return Context.GetRecordReader(sql);
        }
        public IDataReader SelectByPaymentfl()
        {
            // RowId numbers every payment from 1 in orderNum order; rows sharing an orderNum get
            // no fixed order among themselves.
            string sql = @"select row_number() over (order by orderNum asc) as RowId ,rtrim(Id) as Id,Name,orderNum from Payment";
            return Context.GetRecordReader(sql);
        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <returns></returns>
        public void UpdateOrderSetting(string Id, string OrderNum)
        {
            // Moves one row only; other rows are not shifted, so two rows can end up with the same
            // orderNum.
            string strSql = @"update Payment set orderNum=@OrderNum where Id=@Id";
            Context.Execute(strSql, new SqlParameter[] { new SqlParameter("@OrderNum", OrderNum ?? ""), new SqlParameter("@Id", Id ?? "") });
        }
        public void UpdateRoundFlag(string flag)
        {
            // Sets the rounding flag on ids 'C' and 'E' and on any row whose trimmed name equals
            // the fixed name that GetFatherPayInfo uses for parent 'X'.
            string strSql = "update Payment set RoundFlag=@Flag where Id in('C','E') or RTRIM(Name)='享钱支付'";
            Context.Execute(strSql, new SqlParameter[] { new SqlParameter("@Flag", flag ?? "") });
        }
        /// <summary>
        /// 子类型的虚拟标识，入账标识系统设置
        /// </summary>
        /// <param name="type"></param>
        /// <param name="VirtualPayFlag"></param>
        /// <param name="HandInFlag"></param>
        public void UpdateChildrenInfo(string type, string VirtualPayFlag, string HandInFlag)
        {
            string strsql = "";
            // Type 'A' updates only row 'G'. Any other type updates rows whose id is longer than
            // one character, starts with the type letter and whose name starts with a fixed
            // prefix; for example type 'X' can match 'X01' but never 'X' itself. @Type is sent in
            // both cases.
            if (type == "A")//现金子类型
                strsql = "update payment set VirtualPayFlag = @VirtualPayFlag,HandInFlag = @HandInFlag where Id='G'";
            else
                strsql = "update payment set VirtualPayFlag = @VirtualPayFlag,HandInFlag = @HandInFlag where LEN(Id)>1 and Id like @Type + '%' and Name like '享钱-%'";
            Context.Execute(strsql, new SqlParameter[] { new SqlParameter("@VirtualPayFlag", VirtualPayFlag ?? ""), new SqlParameter("@HandInFlag", HandInFlag ?? ""), new SqlParameter("@Type", type ?? "") });
        }
        /// <summary>
        /// 获取父支付信息
        /// </summary>
        /// <param name="fatherId"></param>
        public IDataReader GetFatherPayInfo(string fatherId)
        { 
            string paymentName = "";
            // Only 'X', 'T' and 'A' are mapped to names, and the row is then found by Name rather
            // than by Id.
            switch (fatherId)
            { 
                case "X": 
                    paymentName = "享钱支付";
                    break;
                case "T": 
                    paymentName = "团购券";
                    break;
                case "A":
                    paymentName = "现金";
                    break;
            }
            string strsql = "select VirtualPayFlag,HandInFlag from  Payment where  name='" + paymentName + "'";
            return Context.GetRecordReader(strsql);
        }
    }
}
