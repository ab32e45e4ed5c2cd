/*
 * Returns, unchanged, the double that VipMultipleIntegralDao computes from the operation date,
 * branch, member birthday and member class.
 */
using JalnoVo;
using MiraRen;

namespace DorraVik
{
    public class VipMultipleIntegralBLL
    {
        public double GetMultipleIntegralList( string OperDate, string branchId, string vipBirthday, string vipClsId)
        {
            VipMultipleIntegralDao vipMultipleIntegralDao = new VipMultipleIntegralDao();
            return vipMultipleIntegralDao.GetMultipleIntegralList( OperDate, branchId, vipBirthday, vipClsId);
        }
    }
}
