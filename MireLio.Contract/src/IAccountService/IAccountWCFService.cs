/*
 * Declares SOAP-style WCF account operations with no web attributes. These cover checking
 * credentials, changing a password, reading the server time and fetching user information, and
 * each returns a plain string.
 */
using System.ServiceModel;

namespace MireLio.Contract.IAccountService
{
    [ServiceContract]
    public interface IAccountWCFService
    {
        #region 业务方法
        [OperationContract]
        string CheckUser(string Id, string Password, string SerialId);

        [OperationContract]
        string UpdateUserPwd(string Id, string Password);

        [OperationContract]
        string GetServerTime();
        #region 获取用户信息

        [OperationContract]
        string GetUsersInfo(string Id);

        #endregion
        #endregion
    }
}
