/*
 * Declares the finance service's REST operations. The test operations are GETs with no parameters,
 * one query-string GET returns raw stream data, and one JSON POST accepts an entity body.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.IO;
using ElleRio;

namespace MireLio.Contract.IFinance
{
    [ServiceContract]
    public interface IFinanceService
    {

        [OperationContract]
        [WebInvoke(Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string Test2();

        [OperationContract]
        [WebInvoke(Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Stream Test1();



        /// <summary>
        /// Each placeholder in the query string binds to the parameter with the same name. A query
        /// key that is absent binds as null, so callers may omit any of the seven values.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "getinterfacedata?branchNo={branchNo}&endDate={endDate}&memo={memo}&mode={mode}&sheetno={sheetno}&sheetType={sheetType}&startDate={startDate}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Xml)]
        Stream getinterfacedata(string branchNo, string endDate, string memo, string mode, string sheetno, string sheetType, string startDate);

        /// <summary>
        /// The body style is the default Bare, so the POST body to "doOFSql" is the FinanceEntity
        /// JSON object itself, not wrapped under a parameter name.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "doOFSql", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json )]
        Stream doOFSql(FinanceEntity entity);


    } 
}
