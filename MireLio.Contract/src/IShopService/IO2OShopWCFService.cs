/*
 * Declares one REST GET operation whose macAddr is bound from the last path segment, so
 * getCustomInfo/abc passes "abc". No format is set, so the string result uses WebGet's default XML
 * response format.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Web.Script.Serialization;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using ElleRio.Stock;
using System.Data.SqlClient;


namespace MireLio.Contract.IShopService
{
    [ServiceContract]
    public interface IO2OShopWCFService
    {
        [OperationContract]
        [WebGet(UriTemplate = "getCustomInfo/{macAddr}")]
        string getCustomInfo(string macAddr);
    }
}
