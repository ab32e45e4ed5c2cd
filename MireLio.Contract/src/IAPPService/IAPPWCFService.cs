/*
 * Declares the WCF contract that app clients call over HTTP; the WebInvoke and WebGet attributes
 * map each operation to a verb and a message format. With the Wrapped body style, each parameter
 * is a named member inside one wrapper element or object in the request body. A Stream return
 * value is sent as raw bytes without further serialization, while a string or typed return value
 * is serialized in the stated response format. The two upload operations use the Bare style
 * because a Stream parameter has to be the whole body, so their other values come from the URI
 * template.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.IO;
using ElleRio;
using ElleRio.BaseInfo;


namespace MireLio.Contract.IAPPService
{
    [ServiceContract]
    public interface IAPPWCFService
    {
        #region 业务方法

        /// <summary>
        /// 获取DataSet XML序列化后的字符串
        /// </summary>
        /// <param name="key"></param>
        /// <param name="CustomerID"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Wrapped, RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml)]
        Stream GetAPPXML(string RequestXML, string CustomerId, string key);

        /// <summary>
        /// Same XML wrapped request as GetAPPXML, but it returns a string, so WCF serializes the
        /// result as an XML string element instead of passing the bytes through as a stream.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Wrapped, RequestFormat = WebMessageFormat.Xml, ResponseFormat = WebMessageFormat.Xml)]
        string GetGZIPXML(string RequestXML, string CustomerId, string key);
        
        /// <summary>
        /// 获取DataSet Json序列化后的字符串
        /// </summary>
        /// <param name="key"></param>
        /// <param name="CustomerID"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Wrapped, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Stream GetAPPJson(string RequestJson, string CustomerId, string key);

        /// <summary>
        /// With no UriTemplate, the address is the operation name. The Teee result is written as
        /// JSON through its data contract.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Teee Test();

        /// <summary>
        /// The body style is the default Bare, so the request body is a single Teee JSON object,
        /// for example {"RequestXML":"...","key":"..."}, with no wrapper around it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string Test2(Teee tt);


        /// <summary>
        /// A GET with no parameters, whose string result is sent as a quoted JSON string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string yyceshi();

        /// <summary>
        /// A GET with no UriTemplate, so WCF takes RequestStr from the query string by name, as in
        /// GetInfo?RequestStr=abc. The Stream result bypasses the JSON serializer.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Stream GetInfo(string RequestStr);

        #region 人流量统计设置
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Wrapped, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string GetPassengerInfo(PassengerFlowEntity @event);
        #endregion

        #region 上传文件
        /// <summary>
        /// 上传大文件不设置
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(UriTemplate = "UpLoad/{fileName}", Method = "POST", ResponseFormat = WebMessageFormat.Json,BodyStyle =WebMessageBodyStyle.Bare)]
        [Description("上传文件")]
        bool UpLoad(Stream stream, string fileName);

        /// <summary>
        /// The body is wrapped, so the entity must arrive under the member name "fileInfo", as in
        /// {"fileInfo":{...}}.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Wrapped, RequestFormat = WebMessageFormat.Json, ResponseFormat =WebMessageFormat.Json)]
        string UpLoadFileInfo(CustomFileInfo fileInfo);

        /// <summary>
        /// The request body is the raw file bytes. fileName and itemId come from the two path
        /// segments, so POST UpLoadPic/x/1001 binds fileName "x" and itemId "1001".
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "UpLoadPic/{fileName}/{itemId}", Method = "POST", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        [Description("上传文件")]
        bool UpLoadPic(Stream stream, string fileName,string itemId);
        #endregion
        #endregion
    }
}
