/*
 * Forwards POS template queries to a new POSTemplateDAO on each call. It passes the where text
 * unchanged and returns the DAO's result, and the class keeps no state between calls.
 */
using MiraRen;
using JalnoVo;
using System.Data;

namespace DorraVik
{
    public class POSTemplateBLL
    {
        /// <summary>
        /// 得到关于模板的id和名字
        /// </summary>
        /// <returns></returns>
        public DataTable SelectIdName(string where)
        {
            POSTemplateDAO posDAO = new POSTemplateDAO();
            return posDAO.SelectIdName(where);
        }

        /// <summary>
        /// 得到根据id得到详细模板
        /// </summary>
        /// <returns></returns>
        public POSTemplate GetPOSTemplateById(string where)
        {
            POSTemplateDAO posDAO = new POSTemplateDAO();
            return posDAO.GetPOSTemplateById(where);
        }

        /// <summary>
        /// The picture rows come from the same DAO. The where text is passed exactly as given, so
        /// any filtering is up to the caller.
        /// </summary>
        public  DataTable GetPosTemplatePics(string where)
        {
            POSTemplateDAO posDAO = new POSTemplateDAO();
            return posDAO.GetPosTemplatePics(where);
        }


    }
}
