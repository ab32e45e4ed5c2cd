/*
 * Declares the price-tag REST contract. Most operations are GETs whose values are embedded in path
 * segments such as "operId={operId}", and most return a raw Stream. For example,
 * GetPriceTagItemCBS/specFlag=1 binds specFlag to "1". The SQL and import operations take either a
 * path segment or a raw POST body.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Web.Script.Serialization;

namespace MireLio.Contract.IPrintPriceTag
{
    [ServiceContract]
    public interface IPrintPriceTagService
    {
        /// <summary>
        /// A fixed path with no parameters. The response format is stated as XML, but a Stream
        /// result passes through unchanged.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Xml, UriTemplate = "PriceTagDataType")]
        Stream PriceTagDataType();

        /// <summary>
        /// UriTemplate variable names match case-insensitively, so {SpecDate} binds to specDate.
        /// For example, .../operId=1/branchId=2/specFlag=0/specDate=d gives "1", "2", "0" and "d".
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetPriceTagItemListByParame/operId={operId}/branchId={branchId}/specFlag={specFlag}/specDate={SpecDate}")]
        Stream GetPriceTagItemListByParame(string operId, string branchId, string specFlag, string specDate);

        [OperationContract]
        [WebGet(UriTemplate = "GetPriceTagItemCBS/specFlag={specFlag}")]
        Stream GetPriceTagItemCBS(string specFlag);

        /// <summary>
        /// Pwd is embedded in a path segment, and the string result is returned as a quoted JSON
        /// string.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "TestConn/Pwd={Pwd}")]
        string TestConn(string Pwd);

        /// <summary>
        /// The statement sits inside a single path segment, so a slash in it would split the
        /// segment and stop the URI from matching. Other reserved characters must be
        /// percent-encoded.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "ExecSql/sql={sql}")]
        string ExecSql(string sql);

        /// <summary>
        /// With the Bare style, the stream receives the raw POST body. This carries the statement
        /// text in the body instead of the URI.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "ExecSqlP", Method = "POST", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        string ExecSqlP(System.IO.Stream stream);

        /// <summary>
        /// The Stream parameter receives the raw request body unchanged, and the implementation has
        /// to parse it.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "ImportItemInfo", Method = "POST", RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        Stream ImportItemInfo(System.IO.Stream stream);

        /// <summary>
        /// Four path-segment values bind by name. An empty value still needs its "BarCode=" text
        /// for the segment to match.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetFreshItemInfo/BranchId={BranchId}/ItemClsId={ItemClsId}/SupplierId={SupplierId}/BarCode={BarCode}")]
        Stream GetFreshItemInfo(string BranchId, string ItemClsId, string SupplierId, string BarCode);

        [OperationContract]
        [WebGet(UriTemplate = "GetItemAttributeList/flag={flag}")]
        Stream GetItemAttributeList(string flag);

        /// <summary>
        /// The same path as GetFreshItemInfo with one more segment, "Type={Type}".
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetFreshItemInfoByType/BranchId={BranchId}/ItemClsId={ItemClsId}/SupplierId={SupplierId}/BarCode={BarCode}/Type={Type}")]
        Stream GetFreshItemInfoByType(string BranchId, string ItemClsId, string SupplierId, string BarCode, string Type);

        /// <summary>
        /// Unlike the other operations here, its three values come from the query string, so a
        /// missing key binds as null.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetllBalanceDate?ls_now={ls_now}&ls_LastBalanceDatetime={ls_LastBalanceDatetime}&BranchNo={BranchNo}")]
        Stream GetllBalanceDate( string ls_now,string ls_LastBalanceDatetime,string BranchNo);
    }
}
