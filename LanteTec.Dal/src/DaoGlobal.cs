/*
 * Registry shared by the whole process that maps DAO interface types to type-name strings.
 * DaoProvider.GetDao passes these names to Type.GetType to create the implementation. The single
 * instance is built in the static constructor and is reached through Current.
 */
using System;
using System.Collections.Generic;

namespace LanteTec.Dal
{
    public class DaoGlobal
    {
        private static DaoGlobal _Current;
        static DaoGlobal()
        {
            _Current = new DaoGlobal();
        }
        internal static DaoGlobal Current
        {
            get
            {
                return _Current;
            }
        }
        //                       <BaseDao, DalDao>
        Dictionary<Type, string> _Daos=new Dictionary<Type,string>();
        private DaoGlobal()
        {

        }
        /// <summary>
        /// 注册一个dao类到dao列表中
        /// </summary>
        /// <param name="daoType"></param>
        private void RegisterDao(Type daoInterface, string daoType)
        {
            // Registering the same interface again replaces the earlier name instead of throwing.
            _Daos[daoInterface] = daoType;
        }

        /// <summary>
        /// 获取接口所对应的实现类
        /// </summary>
        /// <param name="daoInterface"></param>
        /// <returns></returns>
        internal string GetDaoType(Type daoInterface)
        {
            // The dictionary indexer throws KeyNotFoundException for an interface that has no
            // entry.
            return _Daos[daoInterface];
        }
    }
}
