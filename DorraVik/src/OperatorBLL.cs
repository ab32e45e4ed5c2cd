/*
 * Passes operator login, lookup and password change requests straight to OperatorDAO. Every method
 * creates a new DAO and returns its result unchanged, and the class holds no state between calls.
 */
using JalnoVo;
using MiraRen;

namespace DorraVik
{
    public class OperatorBLL
    {
        public string Login(string OperId, string Password, string branchId)
        {
            OperatorDAO dao = new OperatorDAO();
            // The string result comes from OperatorDAO.Login as it is. This layer does no check of
            // its own on the operator id, password or branch.
            return dao.Login(OperId, Password,branchId);
        }

        public Operator Load(string OperId)
        {
            OperatorDAO dao = new OperatorDAO();
            return dao.Load(OperId);
        }

        public bool ChangeOperPwd(string OperId, string NewPw)
        {
            OperatorDAO dao = new OperatorDAO();
            return dao.ChangeOperPwd(OperId, NewPw);
        }

        public Operator SearchByWeixinId(string key)
        {
            OperatorDAO dao = new OperatorDAO();
            return dao.SearchByWeixinId(key);
        }

        public Operator GetOperatorByOperIdAndBranchId(string OperId, string BranchId)
        {
            OperatorDAO dao = new OperatorDAO();
            return dao.GetOperatorByOperIdAndBranchId(OperId, BranchId);
        }
    }
}
