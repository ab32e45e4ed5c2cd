/*
 * Passes non-business flow operations to a new NonBusinessDao on each call. The only logic here is
 * choosing whether print data is filtered by operator.
 */
using System;
using JalnoVo;
using System.Data;
using MiraRen;

namespace DorraVik
{
    public class NonBusinessBLL
    {
        public void UpdateTransFlag(string FlowId)
        {
            new NonBusinessDao().UpdateTransFlag(FlowId);
        }



        public DataTable GetListByType(string type)
        {
            return new NonBusinessDao().GetListByType(type);
        }

        public bool InsertNonBusiness(NonBusinessFlow model)
        {
            return new NonBusinessDao().InsertNonBusiness(model);
        }

        public DataTable GetNonBusinessPrintTable(string BranchId, string OperId,string Date,string titile="")
        {
            // The title is trimmed before it is compared. Only 班结 passes OperId through. Any other
            // title, including the default "", sends an empty operator id to the DAO.
            if (titile.Trim()=="班结")
            {
                return new NonBusinessDao().GetNonBusinessPrintTable(BranchId, OperId, Date);
            }
            else
            {
                return new NonBusinessDao().GetNonBusinessPrintTable(BranchId, string.Empty, Date);
            }
        }

    }
}
