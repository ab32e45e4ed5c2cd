/*
 * Holds the state of one dispatched business call. DispatchBiz creates it with the target type,
 * method and arguments, and InternalDoBeforeDispatch attaches a freshly opened DaoProvider.
 * InternalDispatch then reads the transaction flags from it and stores the method's return value
 * in it.
 */
using System;
using System.Reflection;
using LanteTec.Dal;
using System.Data.OleDb;

namespace LanteTec.Bll
{
    public class BizContext 
    {
        internal BizGlobal _Global;
        internal int _TransMode;
        internal bool _UseTrans;
        internal MethodInfo _Method;
        internal object[] _Arguments;
        internal object _ReturnValue;
        internal Type _BizType; 

        public DaoProvider DaoProvider
        {
            get;
            set;
        }


        public object DataContext
        {
            get
            {
                // DaoProvider stays null until InternalDoBeforeDispatch assigns it, so this throws
                // if read earlier.
                return DaoProvider.Context;
            }
        }
        public Type BizType
        {
            get
            {
                return _BizType;
            }
        }
        public MethodInfo BizMethod
        {
            get
            {
                return _Method;
            }
        }
        /// <summary>
        /// The begin check runs before the business method is invoked, so this only starts a
        /// transaction when called earlier, such as from a DoBeforeDispatch override. A
        /// TransactionAttribute on the method replaces the mode with its own.
        /// </summary>
        public void OpenTrans()
        {
            _UseTrans = true;
        }
        public void OpenTrans(int transMode)
        {
            _TransMode = transMode;
            _UseTrans = true;
        }
        public object[] Arguments
        {
            get
            {
                return _Arguments;
            }
        }
        
        
    }
}
