using System.Collections.Generic;
using System.Collections;

namespace VellaVio.Web
{
    /// <summary>
    /// 业务适配器
    /// </summary>
    public interface IBizAdapter
    {
        /// <summary>
        /// 读取
        /// </summary>
        object Load(object key);

        /// <summary>
        /// 增加
        /// </summary>
        void Insert(object entity);

        /// <summary>
        /// 更新
        /// </summary>
        void Update(object entity);

        /// <summary>
        /// 删除
        /// </summary>
        void Delete(object key);

        /// <summary>
        /// 检索
        /// </summary>
        object Search(string searchFields, string searchValue);

        /// <summary>
        /// 列表
        /// </summary>
        System.Collections.IList ListByParams(object dynParams);

        /// <summary>
        /// 列表
        /// </summary>
        System.Collections.IList ListByFilter(string sqlFilter);
    }
}
