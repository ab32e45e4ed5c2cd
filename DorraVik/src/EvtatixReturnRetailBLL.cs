using JalnoVo;
using MiraRen;
using System.Windows.Forms;
using Quanerel.Core;
using Newtonsoft.Json;
using VelleVel;

namespace DorraVik
{
    /// <summary>
    /// Creates a fresh EvtatixReturnRetailDao per call, like EvtatixRetailBLL.
    /// </summary>
    public class EvtatixReturnRetailBLL
    {

        /// <summary>
        /// Takes an EVTATIXRetail; return records use the same model as sales.
        /// </summary>
        public bool InsertEvtatixReturnRetail(EVTATIXRetail xddreturnretail)
        {
            EvtatixReturnRetailDao xddretaildao = new EvtatixReturnRetailDao();
            return xddretaildao.InsertEvtatixReturnRetail(xddreturnretail);
        }
        //判断是不是源单退货
        public bool ExistEvtatixReturnRetail(string id)
        {
            EvtatixReturnRetailDao xddretaildao = new EvtatixReturnRetailDao();
            return xddretaildao.ExistEvtatixReturnRetail(id);
        }

    }
}
