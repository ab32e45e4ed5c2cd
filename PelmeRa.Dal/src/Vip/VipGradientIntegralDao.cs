/*
 * Removes every row of VipGradientIntegral with one TRUNCATE TABLE.
 */
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Vip
{
    public class VipGradientIntegralDao : BaseDao
    {
        public void TrunCate()
        {
            Context.Execute("TRUNCATE TABLE VipGradientIntegral");
        }
    }
}
