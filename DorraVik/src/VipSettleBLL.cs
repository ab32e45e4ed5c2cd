/*
 * Stores a member settlement record by passing the model to VipSettleDAO.InsertVipSettle and
 * returning its bool result.
 */
using JalnoVo;
using MiraRen;

namespace DorraVik
{
    public class VipSettleBLL
    {
        /// <summary>
        /// 添加会员关账日志
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        public bool InsertSysLog(VipSettleModel Model)
        {
            VipSettleDAO vip = new VipSettleDAO();
            return vip.InsertVipSettle(Model);
        }
    }
}
