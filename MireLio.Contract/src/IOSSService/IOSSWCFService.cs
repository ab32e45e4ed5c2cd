using System.Data;
using System.Collections.Generic;
using System.ServiceModel;
using ElleRio.BaseInfo;

namespace MireLio.Contract.IOSSService
{
    /// <summary>
    /// Every operation except GetSerialInfo takes SerialNo together with EncryptStr. There are no
    /// web attributes, so operation and parameter names form the SOAP contract, and renaming any of
    /// them breaks existing clients.
    /// </summary>
    [ServiceContract]
    public interface IOSSWCFService
    {
        /// <summary>
        /// This is the only operation without EncryptStr; it takes the serial number alone. The
        /// reply is a DataSet, so clients receive both its schema and its rows.
        /// </summary>
        [OperationContract]
        DataSet GetSerialInfo(string SerialNo);
        /// <summary>
        /// 插入授权信息
        /// </summary>
        /// <param name="CustomerID"></param>
        /// <param name="SerialNo"></param>
        /// <param name="CustomerName"></param>
        /// <param name="ServerSideVersion"></param>
        /// <returns></returns>
        [OperationContract]
        string InsertCustomerEntity(string ProductId, string SerialNo, string CustomerName, string ServerSideVersion,string EncryptStr);
        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="list"></param>
        /// <param name="productId"></param>
        /// <param name="serialNo"></param>
        /// <param name="EncryptStr"></param>
        [OperationContract]
        void InsertUser(List<UserEntity> List, string ProductId, string SerialNo,string EncryptStr);
        /// <summary>
        /// 获取用户
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="serialNo"></param>
        /// <param name="EncryptStr"></param>
        /// <returns></returns>
        [OperationContract]
        List<UserEntity> GetUsers(string ProductId, string SerialNo,string EncryptStr);

        /// <summary>
        /// This is void without IsOneWay, so it is still request-reply: the caller waits until the
        /// service finishes and receives any fault. Unlike InsertUser and GetUsers, it takes no
        /// ProductId.
        /// </summary>
        [OperationContract]
        void DeleteUser(UserEntity Entity, string SerialNo, string EncryptStr);

        /// <summary>
        /// 插入客户端版本信息
        /// </summary>
        /// <param name="CustomerID"></param>
        /// <param name="SerialNo"></param>
        /// <param name="ServerSideVersion"></param>
        /// <returns></returns>
        [OperationContract]
        void InsertCustomerVersion(string ProductId, string SerialNo, string ServerSideVersion,string EncryptStr);
        /// <summary>
        /// 插入企业信息
        /// </summary>
        /// <param name="CustomerId"></param>
        /// <param name="SerialNo"></param>
        /// <param name="HostName"></param>
        /// <param name="EntName"></param>
        /// <param name="EntAddr"></param>
        /// <param name="EntLinkMan"></param>
        /// <param name="Mobile"></param>
        [OperationContract]
        void InsertEntInfoEntity(string ProductId, string SerialNo, string HostName, string EntName, string EntAddr, string EntLinkMan, string Mobile,string EncryptStr);
        /// <summary>
        /// 更改用户的手机号
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="SerialNo"></param>
        /// <param name="EncryptStr"></param>
        [OperationContract]
        void ChangeMobile(UserEntity entity, string SerialNo, string EncryptStr);

        /// <summary>
        /// Unlike GetUsers, this takes no ProductId, only SerialNo and EncryptStr.
        /// </summary>
        [OperationContract]
        List<JobEntity>  GetJobs(string SerialNo, string EncryptStr);

        /// <summary>
        /// Like DeleteUser, the whole UserEntity travels in the request, not just an identifier.
        /// </summary>
        [OperationContract]
        void StopUser(UserEntity Entity, string SerialNo, string EncryptStr);

        [OperationContract]
        void ResetPasswrod(UserEntity Entity, string SerialNo, string EncryptStr);
    }
}
