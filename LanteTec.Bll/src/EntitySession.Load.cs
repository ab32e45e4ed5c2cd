using System;
using LanteTec.Model;
using ZalvoRa.Core;

namespace LanteTec.Bll
{
    // 按主键加载实体
    public partial class EntitySession
    {
        /// <summary>
        /// A composite key comes as its values separated by ';', in the order of the key fields;
        /// a single key is passed on as it is.
        /// </summary>
        private object GetKeyValue(Type entityType, object key)
        {
            if (key is string && EntityGlobal.Instance.GetEntityInfo(entityType).GetPKFields().Length > 1)
            {
                return Common.DecodeKeys((string)key);
            }
            return key;
        }

        /// <summary>
        /// Loads the record with its child lists; null when no record has the key.
        /// </summary>
        public T Load<T>(object key) where T : Entity
        {
            return CreateLoader(typeof(T), null, null).GetEntityOf(GetKeyValue(typeof(T), key)) as T;
        }

        /// <summary>
        /// As Load, and a missing key (a lookup that found nothing) gives null without a query.
        /// </summary>
        public T Find<T>(object key) where T : Entity
        {
            if (key == null || key == DBNull.Value)
            {
                return null;
            }
            return Load<T>(key);
        }

        /// <summary>
        /// The one record matching the field search, exactly first and then by contains; null
        /// when none or several match.
        /// </summary>
        public T SearchByParams<T>(EntityParams dynParams) where T : Entity
        {
            return CreateLoader(typeof(T), null, dynParams.OrderBy).SearchByParams(dynParams) as T;
        }
    }
}
