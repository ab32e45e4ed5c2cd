/*
 * Supplies statistics helpers for the list-page controller: picks a totals table out of a query
 * result, maps a JSON object of columns to StatisticsFieldModel entries, and builds query
 * parameters limited to the session user.
 */
using Aspose.Cells;
using LanteTec.Model;
using ElleRio;
using ElleRio.Upgrade;
using MireLio.BLL;
using MireLio.Common;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Data;
using LanteTec.Model;

namespace PelmeRa.Web.Controllers.Page
{
    public partial class ListPageController<T> : ListPageController where T : Entity
    {
        protected virtual object OnGetTotalData(EntityParams pm, object resultList)
        {
            // Returns the DataSet's second table only when the result is a DataTable in a DataSet
            // holding at least two tables; otherwise null.
            if (resultList is DataTable && ((DataTable)resultList).DataSet != null && ((DataTable)resultList).DataSet.Tables.Count > 1)
            {

                return ((DataTable)resultList).DataSet.Tables[1];
            }
            return null;
        }
        /// <summary>
        /// 是否存在统计行
        /// </summary>
        public bool IsExistStatisticsField(dynamic needStatisticsColumns)
        {
            // Throws if the argument is not a JContainer; an empty one gives false.
            return ((Newtonsoft.Json.Linq.JContainer)needStatisticsColumns).Count > 0;
        }
        /// <summary>
        /// 获取必要统计信息
        /// </summary>
        public List<StatisticsFieldModel> GetStatisticsField(dynamic needStatisticsColumns)
        {
            List<StatisticsFieldModel> sumList = new List<StatisticsFieldModel>();

            // Each item is read as a JSON property: its name becomes Name, and its value's "key"
            // and "AggrMode" fill the rest.
            foreach(var f in needStatisticsColumns)
            {
                sumList.Add(new StatisticsFieldModel()
                {
                    Key = f.Value["key"],
                    Name = f.Name,
                    AggrMode = f.Value["AggrMode"]
                });
            }
            return sumList;
        }
        private EntityParams CreateParams()
        {
            EntityParams pm = new EntityParams();

            SessUser u = Sess.User;

            // Users whose flag is not "1" get UserFilter set to their ID; flagged users get no
            // filter.
            if (u.SuperGrantFlag != "1")
            {
                pm.UserFilter = u.ID;
            }

            return pm;
        }
    }
}
