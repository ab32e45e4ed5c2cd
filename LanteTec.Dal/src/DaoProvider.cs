using System;
using System.Collections.Generic;
using ZalvoRa.Core;

namespace LanteTec.Dal
{
    /// <summary>
    /// Holds one DbContext and caches one dao per type. Every dao handed out shares this provider's
    /// connection and transaction.
    /// </summary>
    public class DaoProvider
    {
        DbContext _Context;
        Dictionary<Type, BaseDao> _ActiveDaos=new Dictionary<Type,BaseDao>();

        /// <summary>
        /// 创建数据上下文
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        protected virtual DbContext CreateContext(string dbName)
        {
            return null;
        }

        /// <summary>
        /// 开始事务
        /// </summary>
        public void BeginTrans(int mode)
        {
            _Context.BeginTrans();
        }

        /// <summary>
        /// 提交事务
        /// </summary>
        public void CommitTrans(int mode)
        {
            _Context.CommitTrans();
        }

        /// <summary>
        /// 回滚事务
        /// </summary>
        public void RollBackTrans(int mode)
        {
            _Context.RollbackTrans();
        }

        /// <summary>
        /// 打开连接
        /// </summary>
        public void Open(string dbName)
        {
            // Opening again replaces the context without closing the previous one.
            _Context = CreateContext(dbName);
            _Context.Open();
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Close()
        {
            _Context.Close();
        }

        /// <summary>
        /// 获取Dao的实例
        /// </summary>
        public object GetDao(Type daoType)
        {
            BaseDao newDao=null;            
            // Only types derived from BaseDao are created and cached. For an interface the
            // registered implementation type is created and cached under the interface.
            if (!_ActiveDaos.TryGetValue(daoType, out newDao))
            {
                if (daoType.IsSubclassOf(typeof(BaseDao)))
                {
                    // Needs a public parameterless constructor.
                    newDao = Activator.CreateInstance(daoType) as BaseDao;
                    newDao._Provider = this;
                    _ActiveDaos[daoType] = newDao;
                }
                else if (daoType.IsInterface)
                {
                    Type implType = Type.GetType(DaoGlobal.Current.GetDaoType(daoType));
                    newDao = Activator.CreateInstance(implType) as BaseDao;
                    newDao._Provider = this;
                    _ActiveDaos[daoType] = newDao;
                }
                else
                {
                    throw new Exception("DaoType must inherited from Dao or is Interface!");
                }
            }
            return newDao;
        }

        /// <summary>
        /// 获取数据上下文
        /// </summary>
        public DbContext Context
        {
            get
            {
                return _Context;
            }
        }
    }
}
