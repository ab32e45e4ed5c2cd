/*
 * Declares a REST contract for mobile clients in which every operation is a GET with a
 * query-string UriTemplate and returns a string as JSON. Because the response format is JSON, each
 * string comes back as a JSON string literal, quoted and escaped, so clients have to unwrap it.
 * LoginIn takes Id and Pwd, and every other operation takes a PwdXX value alongside its own
 * arguments. Operations whose names start with Set, Save and Del also travel as GET, so all of
 * their data, including item lists, must be URL-encoded into the query string.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web.Script.Serialization;

namespace MireLio.Contract.IOnMobile
{
    [ServiceContract]
    public interface IMobileService
    {
        /// <summary>
        /// Binds from a URI such as LoginIn?Id=a&amp;Pwd=b. A missing key binds as null.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "LoginIn?Id={Id}&Pwd={Pwd}")]
        string LoginIn(string Id, string Pwd);


        /// <summary>
        /// All three values travel in the query string, so characters such as &amp; or = inside a
        /// password must be percent-encoded or the query splits differently.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "UpdatePwd?OldPwd={OldPwd}&NewPwd={NewPwd}&PwdXX={PwdXX}")]
        string UpdatePwd(string OldPwd,string NewPwd, string PwdXX);

        /// <summary>
        /// Takes only the PwdXX query value.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetItemClsLevels?PwdXX={PwdXX}")]
        string GetItemClsLevels(string PwdXX);

        /// <summary>
        /// Levels arrives as a plain string, and any structure it has is left to the
        /// implementation.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "SetItemClsLevels?Levels={Levels}&PwdXX={PwdXX}")]
        string SetItemClsLevels(string Levels,string PwdXX);

        /// <summary>
        /// Takes only PwdXX and returns its result as a JSON string.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetLatelyDate?PwdXX={PwdXX}")]
        string GetLatelyDate(string PwdXX);

        /// <summary>
        /// Year is bound as a string, so the contract itself does no numeric checking.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetLatelyItemList?Year={Year}&PwdXX={PwdXX}")]
        string GetLatelyItemList(string Year,string PwdXX);

        /// <summary>
        /// Page is a string query value, for example GetHotItemList?Page=2&amp;PwdXX=x.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetHotItemList?Page={Page}&PwdXX={PwdXX}")]
        string GetHotItemList(string Page, string PwdXX);

        /// <summary>
        /// The item is added by a GET request, with ItemId given in the query string.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "SetSaveItemList?ItemId={ItemId}&PwdXX={PwdXX}")]
        string SetSaveItemList(string ItemId, string PwdXX);

        /// <summary>
        /// Takes only PwdXX.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetSaveItemList?PwdXX={PwdXX}")]
        string GetSaveItemList(string PwdXX);

        /// <summary>
        /// The item is removed by a GET request, with ItemId given in the query string.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "DelSaveItemList?ItemId={ItemId}&PwdXX={PwdXX}")]
        string DelSaveItemList(string ItemId, string PwdXX);

        /// <summary>
        /// Takes only PwdXX.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetItemClsList?PwdXX={PwdXX}")]
        string GetItemClsList(string PwdXX);

        /// <summary>
        /// Three query values bind by name: the category id, the page and PwdXX.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetClsToItemList?ItemClsId={ItemClsId}&Page={Page}&PwdXX={PwdXX}")]
        string GetClsToItemList(string ItemClsId, string Page, string PwdXX);

        /// <summary>
        /// Takes ItemId and Page as strings from the query string.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetRequestItemList?ItemId={ItemId}&Page={Page}&PwdXX={PwdXX}")]
        string GetRequestItemList(string ItemId, string Page, string PwdXX);
        
        /// <summary>
        /// 保存询价单
        /// </summary>
        /// <param name="ItemList"></param>
        /// <param name="PwdXX"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "SaveEnquiryRequest?ItemList={ItemList}&PwdXX={PwdXX}")]
        string SaveEnquiryRequest(string ItemList, string PwdXX);

        /// <summary>
        /// 获取进货单订货单列表
        /// </summary>
        /// <param name="PwdXX"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetDelivery?Id={Id}&PwdXX={PwdXX}")]
        string GetDelivery(string Id,string PwdXX);

        /// <summary>
        /// 获取进货单资料
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="PwdXX"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetDeliveryEntry?Id={Id}&PwdXX={PwdXX}")]
        string GetDeliveryEntry(string Id,string PwdXX);

        /// <summary>
        /// 保存进货单资料
        /// </summary>
        /// <param name="ItemList"></param>
        /// <param name="VoucherId"></param>
        /// <param name="PwdXX"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "SaveDeliveryReceiving?ItemList={ItemList}&VoucherId={VoucherId}&PwdXX={PwdXX}")]
        string SaveDeliveryReceiving(string ItemList,string VoucherId, string PwdXX);
    }
}
