/*
 * Supplies one month string, JxcSettleMonth, to the St_Pr_Jxc_MonthSettle procedure and nothing
 * else.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("St_Pr_Jxc_MonthSettle")]
    public class St_Pr_Jxc_MonthSettle : StoredProc
    {
      
        public string JxcSettleMonth;
    }
}
