/*
 * Adds an error handler to each WCF channel dispatcher of a service host, and supplies one such
 * handler. ApplyDispatchBehavior builds a single handler instance from the type given to the
 * attribute and shares it across all channel dispatchers. The supplied handler changes the
 * outgoing fault only for SqlException or OleDbException, and only when BaseInfoServ.IsWeakPwd
 * returns true; in that case it sends a generic database fault message.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel;
using MireLio.BLL.Shop;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace MireLio.Realize.ErrorHandler
{
    public class ExceptionBehaviourAttribute : Attribute, IServiceBehavior
    {
        private readonly Type _errorHandlerType;

        public ExceptionBehaviourAttribute(Type errorHandlerType)
        {
            _errorHandlerType = errorHandlerType;
        }

        public void Validate(ServiceDescription description, ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription description,
                                         ServiceHostBase serviceHostBase,
                                         Collection<ServiceEndpoint> endpoints,
                                         BindingParameterCollection parameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription description,
                                 ServiceHostBase serviceHostBase)
        {
            // The type must have a public parameterless constructor and must implement
            // IErrorHandler; otherwise creating it or casting it throws while the host opens.
            var errorHandler = (IErrorHandler)Activator.CreateInstance(_errorHandlerType);
            foreach (ChannelDispatcherBase dispatcher in serviceHostBase.ChannelDispatchers)
            {
                var channelDispatcher = dispatcher as ChannelDispatcher;
                if (channelDispatcher != null)
                {
                    channelDispatcher.ErrorHandlers.Add(errorHandler);
                }
            }
        }
    }

    public class ExceptionHandler : IErrorHandler
    {
        public bool HandleError(Exception ex)
        {
            // Returning true tells WCF the error is handled, so WCF does not abort the session and
            // instance context because of it.
            return true;
        }

        public void ProvideFault(Exception ex, MessageVersion version, ref Message msg)
        {
            bool IsWeakPwd = false;
            // If the check throws, the exception is swallowed and IsWeakPwd stays false, which
            // leaves msg untouched.
            try
            {
                IsWeakPwd = BaseInfoServ.IsWeakPwd();
            }
            catch
            { }
            if (IsWeakPwd)
            {
                // For any other exception type, or when the check is false, msg stays as WCF built
                // it.
                if (ex is SqlException || ex is OleDbException)
                {
                    var faultEx = new FaultException("数据库异常。");
                    var message = faultEx.CreateMessageFault();
                    msg = Message.CreateMessage(version, message, faultEx.Action);
                }
            }
        }
    }
}
