/*
 * An abstract base for the application-wide adapter that implements IArchGlobalAdapter. Subclasses
 * must supply the user identity, branch, permission, property and dictionary members. Every other
 * member has a default: columns are visible, price power is off, lookups return null, logging does
 * nothing, and paging and query limits are fixed numbers. WebSoftGlobal.Init registers one
 * instance, both as WebSoftGlobal.Adapter and through WebArchGlobal.Init. Encrypt and Decrypt are
 * not virtual and always use SysUtil with one fixed key.
 */
using System;
using System.Data;
using VellaVio.Web;

namespace GalvaVio.Web {


    /// <summary>
    /// 软件类全局适配器
    /// </summary>
    public abstract class SoftGlobalAdapter : IArchGlobalAdapter {
        #region IArchGlobalAdapter 成员

        /// <summary>
        /// The abstract members form the per-user contract that each concrete adapter must
        /// implement. SysUtil.HasSession treats an empty or null GetUserID result as "not logged
        /// in".
        /// </summary>
        public abstract string GetUserID();

        public abstract string GetUserName();

        public abstract string GetUserBranchId();

        public abstract string GetUserSuperGrantFlag();

        public abstract bool GetUserNewQueryGrant();

        public abstract PowerItem GetUserPower(string funcid);

        public abstract string GetUserProperty();

        public abstract object GetDictBiz();

        /// <summary>
        /// The default report window is 30; subclasses override it to widen or narrow it.
        /// </summary>
        public virtual int GetUserReportDays() {
            return 30;
        }

        public virtual string GetUserFilter() {
            return null;
        }

        /// <summary>
        /// Price power defaults to denied while GetPropVisible defaults to visible. An adapter that
        /// overrides only one of them can therefore show a price column that the user has no price
        /// power for.
        /// </summary>
        public virtual bool GetUserPricePower(ActualPriceMappedPriceType actualPriceMappedPriceType) {
            return false;
        }

        /// <summary>
        /// 可见业务属性列(成本、价格列权限)
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="actualPriceMappedPriceType"></param>
        /// <returns></returns>
        public virtual bool GetPropVisible(string propName, ActualPriceMappedPriceType actualPriceMappedPriceType) {
            return true;
        }


        /// <summary>
        /// 可见业务属性列(通用)
        /// </summary>
        /// <param name="propCap"></param>
        /// <returns></returns>
        public virtual bool GetPropCapVisible(string propCap) {
            return true;
        }

        /// <summary>
        /// These lookups return null by default, so callers receive null until a subclass supplies
        /// real entity types, dictionary tables or adapters.
        /// </summary>
        public virtual Type GetEntityType(string entityType) {
            return null;
        }

        public virtual DataTable GetDictTable(string dictType, string filter) {
            return null;
        }

        public virtual IEntityAdapter GetEntityAdapter(Type entityType) {
            return null;
        }

        /// <summary>
        /// Both logging hooks are no-ops here, so SysUtil.ExecLog and SysUtil.Log record nothing
        /// unless the registered adapter overrides them.
        /// </summary>
        public virtual void ExecLog(string cap, string desc) {
        }
        public virtual void Log(string cap, string desc) {
        }

        public virtual bool IsExistId(string sourceTable, string key, string id) {
            return false;
        }

        public virtual string GetSysSetting(string settingName) {
            return null;
        }

        public virtual object CreateDynParams(IWebPagerInfo pager, string QuickFilter, string SqlFilter, string pageFilter) {
            return null;
        }

        public virtual IBizAdapter GetBizAdapter(Type entityType) {
            return null;
        }

        /// <summary>
        /// The page size is 50 rows when paging is on. DefaultFullPageSize (1000) and
        /// DefaultUsePager (true) below are the other paging defaults.
        /// </summary>
        public virtual int DefaultPageSize {
            get { return 50; }
        }

        public virtual int DefaultFullPageSize {
            get { return 1000; }
        }

        public virtual bool DefaultUsePager {
            get { return true; }
        }

        public virtual IListAdapter QueryPage_GetList(string listName) {
            return null;
        }
        public virtual string QueryPage_GetPickValue(string columnName, string columnValue) {
            return null;
        }

        public virtual string QueryPage_GetStoredValue(string sysReportId, string paramName, string paramValue) {
            return null;
        }
        public virtual void QueryPage_FixGridView(string sysReportId, Report.CGridView gridView) {
        }

        public virtual string QueryPage_GetSearchAction(string sysReportId) {
            return null;
        }

        public virtual ActualPriceMappedPriceType QueryPage_GetMappedPriceType(string sysReportId, string columnName, string columnHeader) {
            return ActualPriceMappedPriceType.None;
        }

        /// <summary>
        /// 查询&统计原始数据最大行数(限制)
        /// </summary>
        /// <returns></returns>
        public virtual int QueryPage_GetMaxStatOriginalRows() {
            // The default caps raw query and statistics data at 20000 rows; a subclass can
            // override the number.
            return 20000;
        }

        /// <summary>
        /// 查询&统计子级数据中转最大行数
        /// </summary>
        /// <returns></returns>
        public virtual int QueryPage_GetMaxStatChildRows() { 
            // Child-level transfer during statistics is capped at 300 rows by default, which is
            // much lower than the 20000-row raw limit above.
            return 300;//默认300行
        }

        public virtual bool QueryPage_UseLargeDataMode() {
            return true; //默认开启大数据模式
        }

        public virtual bool UseHotKey() { return true; }


        /// <summary>
        /// 导出Excel时（注意：剔除主表隐藏列、剔除统计行(含分页时的统计行...等)）
        /// </summary>
        /// <returns></returns>
        public virtual bool JudgeVisibleColsOnExport() { return false; }

        public virtual void DoBeforeExit()
        {
        }

        /// <summary>
        /// The default passes the template content through unchanged; the file argument is ignored.
        /// </summary>
        public virtual string OnPrepareTemplate(string file, string content) { return content; }
        #endregion

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string Decrypt(string value) {
            // Decrypt uses the same key as Encrypt below and as SysUtil.EncryptKey and DecryptKey,
            // so text produced by any of those can be decrypted here.
            return SysUtil.Decrypt(value, "12345679");
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string Encrypt(string value) {
            return SysUtil.Encrypt(value, "12345679");
        }

        public virtual ReportCondiItem SetPickParam(string condiInfo){
            return null;
        }

        public virtual string GetCusId() {
            // Each call returns a new GUID in the default 36-character hyphenated form, so two
            // calls never return the same id.
            return Guid.NewGuid().ToString();
        }
    }
}
