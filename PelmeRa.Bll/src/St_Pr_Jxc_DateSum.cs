/*
 * Supplies one date string, JxcDaySumDate, to the St_Pr_Jxc_DateSum procedure.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("St_Pr_Jxc_DateSum")]
    public class St_Pr_Jxc_DateSum : StoredProc
    {
      
        public string JxcDaySumDate;
    }
}
