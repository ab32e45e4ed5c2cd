/*
 * Stores per-user grid column layouts for a page class and an optional search type. A layout
 * covers column order, visibility, title, width, print and freeze flags, plus their defaults.
 * Reads go through GridColumnSettingDao and are turned into SysColSetting entities by
 * Session.ListFromFree. Writes first delete the old rows and then insert the new ones, either for
 * a whole page or for a single column. The write methods return true on every path that does not
 * throw, so a failure shows up only as an exception.
 */
namespace PelmeRa.Bll.SysManagement {
    using System.Collections.Generic;
    using LanteTec.Bll;
    using PelmeRa.Model.SysManagement;
    using PelmeRa.Dal;
    using PelmeRa.Dal.SysManagement;

    /// <summary>
    /// 网格数据列配置业务逻辑
    /// </summary>
    public class GridColumnSettingBiz : EntityBiz<GridColumnSettingBiz, SysColSetting> {

        /// <summary>
        /// 根据查询条件列出数据列配置
        /// </summary>
        /// <param name="pageClassName">页面类名</param>
        /// <param name="userId">用户ID</param>
        /// <param name="searchType">查询类型</param>
        /// <returns>EntityBiz实体对象集合</returns>
        public virtual List<SysColSetting> ListBySqlParams(string pageClassName,
            string userId, string searchType) {
            // The three arguments go to the DAO unchanged, and Session.ListFromFree maps the DAO
            // result into SysColSetting objects.
            return Session.ListFromFree<SysColSetting>(Get<GridColumnSettingDao>().ListByParamsD(pageClassName, userId, searchType));
        }

        /// <summary>
        /// 更新网格数据列配置
        /// </summary>
        /// <param name="columnSettings">数据列配置</param>
        /// <param name="userId">用户ID</param>
        /// <param name="searchType">查询类型</param>
        /// <returns> 更新是否成功</returns>
        [LanteTec.Bll.TransactionAttribute]
        public virtual bool UpdateGridColumnSetting(List<SysColSetting> columnSettings,
            string userId, string searchType = null) {
            // An empty list skips both the delete and the inserts, so the stored layout stays as
            // it was and true is still returned. A null list throws NullReferenceException here.
            if (columnSettings.Count > 0) {
                // Only the first item decides which page is cleared. With items for pages A and B,
                // A's old rows are deleted, but B's old rows are not deleted before B's new rows
                // are inserted.
                string pageClassName = columnSettings[0].PageClassName;
                //删除原来的配置
                Get<GridColumnSettingDao>().DeleteColSettingOfPage(pageClassName, userId, searchType, false);
                //插入新的配置
                foreach (SysColSetting columnSetting in columnSettings) {
                    // Each row is written with the userId and searchType passed in, not with
                    // values taken from the item, so the whole list is saved under one user and
                    // one search type.
                    Get<GridColumnSettingDao>().InsertGridColumnSetting(columnSetting.PageClassName,
                       columnSetting.GridName, columnSetting.DisplayIndex, columnSetting.ColName,
                       columnSetting.IsVisible, columnSetting.Title, columnSetting.Width,
                       columnSetting.DefDisplayIndex, columnSetting.DefWidth, columnSetting.DefTitle,
                       columnSetting.IsPrintable, userId, columnSetting.IsFrozen, searchType);
                }
            }
            return true;
        }

        /// <summary>
        /// 保存网格数据列配置
        /// </summary>
        /// <param name="columnSetting">数据列配置</param>
        /// <param name="userId">用户ID</param>
        /// <param name="searchType">查询类型</param>
        /// <returns> 保存是否成功</returns>
        [LanteTec.Bll.TransactionAttribute]
        public virtual bool SetColumnWidth(SysColSetting columnSetting, string userId, string searchType = null) {
            // A null setting does nothing, and the method still returns true.
            if (columnSetting != null) {
                string pageClassName = columnSetting.PageClassName;
                // The delete targets only this column, keyed by page, column, user and search
                // type. The insert then writes back every field of the setting, not only Width.
                string colName = columnSetting.ColName;
                //删除原来的配置
                Get<GridColumnSettingDao>().DeleteColSettingItem(pageClassName, colName, userId, searchType);
                //插入新的配置
                Get<GridColumnSettingDao>().InsertGridColumnSetting(columnSetting.PageClassName,
                   columnSetting.GridName, columnSetting.DisplayIndex, columnSetting.ColName,
                   columnSetting.IsVisible, columnSetting.Title, columnSetting.Width,
                   columnSetting.DefDisplayIndex, columnSetting.DefWidth, columnSetting.DefTitle,
                   columnSetting.IsPrintable, userId, columnSetting.IsFrozen, searchType);
            }
            return true;
        }



        /// <summary>
        /// 删除指定页面的用户（非公有）数据列配置
        /// </summary>
        /// <param name="pageClassName">页面类名</param>
        /// <param name="userId">用户ID</param>
        /// <param name="searchType">查询类型</param>
        /// <param name="initIsPublic">是否初始化公有</param>
        /// <returns>删除是否成功</returns>
        [LanteTec.Bll.TransactionAttribute]
        public virtual bool DeleteColSettingOfPage(string pageClassName, string userId, string searchType = null,
            bool initIsPublic = false) {
            // initIsPublic is passed straight through. UpdateGridColumnSetting calls the same DAO
            // method with it fixed to false.
            Get<GridColumnSettingDao>().DeleteColSettingOfPage(pageClassName, userId, searchType, initIsPublic);
            return true;
        }

        /// <summary>
        /// 列印出所有列表
        /// </summary>
        /// <param name="pageClassName">页面类名</param>
        /// <returns> 数据列配置对象集</returns>
        public virtual System.Collections.Generic.List<SysColSetting> ListPrintableByParams(string pageClassName) {
            return Session.ListFromFree<SysColSetting>(Get<GridColumnSettingDao>().ListPrintableByParams(pageClassName));
        }
    }
}
