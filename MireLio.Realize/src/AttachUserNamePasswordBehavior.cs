/*
 * A WCF endpoint behavior that checks each incoming service request for login headers and tells
 * the caller its login state in a reply header. When applied to an endpoint, it adds a new
 * instance of itself as a message inspector on the client or dispatch runtime. On the service
 * side, AfterReceiveRequest either returns "1" or throws. WCF hands that return value to
 * BeforeSendReply as correlationState, which writes it into a "loginFlag" reply header. It needs
 * HttpContext.Current with a session, because the user id is kept there.
 */
using System;
using System.Linq;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using Quanerel.Core;
using System.ServiceModel;
using System.Web;
using TellaVan.Model;

namespace MireLio.Realize
{
    /// <summary>
    /// WCF服务行为类，WCF登录验证类
    /// </summary>
    public class AttachUserNamePasswordBehavior : IClientMessageInspector, IDispatchMessageInspector, IEndpointBehavior
    {
        /// <summary>
        /// Never assigned after construction, so it stays "0". It is read only when BeforeSendReply
        /// receives a correlation state that is not a string.
        /// </summary>
        string loginFlag = "0";
        /// <summary>
        /// 客户端在接收到回复之后修改其字段
        /// </summary>
        /// <param name="reply"></param>
        /// <param name="correlationState"></param>
        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        /// <summary>
        /// 客户端在发送之前修改其字段
        /// </summary>
        /// <param name="request"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // Prints the whole outgoing message. Returning null makes null the correlation state
            // passed to AfterReceiveReply.
            Console.WriteLine(request);

            return null;
        }

        private string GetHeaderValue(string key)
        {
            // FindHeader returns a negative index when no header has this name and namespace, so a
            // missing header yields null.
            int n = OperationContext.Current.IncomingMessageHeaders.FindHeader(key, "http://tempuri.org");
            if (n >= 0)
                return OperationContext.Current.IncomingMessageHeaders.GetHeader<string>(n).ToString();
            return null;
        }

        /// <summary>
        /// 服务端接受请求之后修改其字段
        /// </summary>
        /// <param name="request"></param>
        /// <param name="channel"></param>
        /// <param name="instanceContext"></param>
        /// <returns></returns>
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            string loginFlag = "0";
            // Any other value, including a missing header (null), takes the existing-session
            // branch below.
            if (GetHeaderValue("IsLogin") == "0")
            {
                loginFlag = "0";
                // The decrypted key is split on '|' as user id then expiry. For example,
                // "42|2030-01-01" sets user 42 while that time is later than now.
                string session = StreamUtil.Decrypt(GetHeaderValue("APIKey"), "KEY-HERE");
                string[] aryParams = session.Split('|');
                string userId = "0";
                // With fewer than two parts, loginFlag stays "0" and the request is rejected
                // below.
                if (aryParams != null && aryParams.Count() > 1)
                {
                    userId = aryParams[0];
                    DateTime dtOut;
                    if (DateTime.TryParse(aryParams[1], out dtOut) && dtOut > DateTime.Now)
                    {
                        loginFlag = "1";
                    }
                }

                if (loginFlag == "1")
                {
                    HttpContext.Current.Session["UserId"] = userId;
                    loginFlag = "1";
                    // HttpSessionState.Timeout is in minutes.
                    HttpContext.Current.Session.Timeout = 130;
                }
                else
                {
                    throw new Exception("身份验证错误。");
                }
            }
            else
            {
                // Later calls rely on the UserId that an earlier login call stored in this
                // session.
                if (HttpContext.Current.Session["UserId"] == null)
                {
                    throw new Exception("身份验证错误。");
                }
                loginFlag = "1";
            }

            // WCF passes this value as correlationState to BeforeSendReply for the same message.
            return loginFlag;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            // Falls back to the field value "0" when the correlation state is not a string.
            MessageHeader header = MessageHeader.CreateHeader("loginFlag", "http://tempuri.org", correlationState as string ?? loginFlag);
            reply.Headers.Add(header);//标记会话Session标记符  
        }

        /// <summary>
        /// 终结点行为类
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="bindingParameters"></param>
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// 修改客户端
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="clientRuntime"></param>
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(new AttachUserNamePasswordBehavior());
        }

        /// <summary>
        /// 修改服务端
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="endpointDispatcher"></param>
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new AttachUserNamePasswordBehavior());
        }

        /// <summary>
        /// 一般jianc验证，用的少
        /// </summary>
        /// <param name="endpoint"></param>
        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
