/*
 * Contract for entity business objects: load, insert, update and delete by key or entity, plus
 * parameter-driven search, listing, statistics tables and SQL column filters. Entities, keys and
 * most parameters are passed as object, so implementations must cast them.
 */
using System;
using System.Collections.Generic;
using ZalvoRa.Core;
using System.Collections;
using System.Data;


namespace LanteTec.Bll
{
    // 提供对象的操作接口
    public interface IEntityBiz
    {
        object Load(Object key);

        void Insert(object entity);

        void Update(object entity);

        void Delete(object key);

        object SearchByParams(object dynParams);

        IList ListByParams(object dynParams);

        // 用于统计的表格
        DataTable GetStatisticsParams(object dynParams, List<StatisticsFieldModel> StatisticsField);

        // 用于定义SQL取值范围
        List<ReportCondiItem2> GetSqlColumnFilter(EntityParams dynParams, List<ReportCondiItem2> FilterParam);

    }

}
