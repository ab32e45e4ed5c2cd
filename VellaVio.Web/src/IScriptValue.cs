using System;

namespace VellaVio.Web
{
    public interface IClientValue
    {
        /// <summary>
        /// 消息
        /// </summary>
        string GetScript();
    }

    /// <summary>
    /// Rows are addressed 0 to GetItemCount() - 1; the object from GetItemObject is what goes back
    /// into GetCellValue.
    /// </summary>
    public interface IDataSource
    {
        /// <summary>
        /// For paged sources this is the row count of the current page only, not the total.
        /// </summary>
        int GetItemCount();

        //这个是实体列表（动态列序）
        object GetItemObject(int itemIndex);

        //获取列值的类型
        Type GetCellValueType(string cellName);

        //获取某行，列名作为参数，获取列的值
        object GetCellValue(object item, string cellName);
    }

    /// <summary>
    /// 实体适配器
    /// </summary>
    public interface IEntityAdapter
    {
        /// <summary>
        /// 获取实体名称
        /// </summary>
        /// <returns></returns>
        string GetEntityCap();

        /// <summary>
        /// 获取字段名称
        /// </summary>
        string GetFieldCap(string fieldName);

        /// <summary>
        /// 获取字段取值
        /// </summary>
        object GetFieldValue(object entity, string fieldName);

        /// <summary>
        /// 获取关键字（主键）
        /// </summary>
        /// <returns></returns>
        string GetKeyField();

        /// <summary>
        /// 标题栏位
        /// </summary>
        /// <returns></returns>
        string GetTitleField();

    }

    /// <summary>
    /// 列表适配器
    /// </summary>
    public interface IListAdapter
    {
        /// <summary>
        /// 获取文本字段
        /// </summary>
        string GetTextField();

        /// <summary>
        /// 获取值字段
        /// </summary>
        string GetValueField();

        /// <summary>
        /// 获取存储列表项目
        /// </summary>
        object GetItems();
    }

    /// <summary>
    /// Has the same member as IClientValue but is a separate type, so an implementation of one does
    /// not satisfy the other.
    /// </summary>
    public interface IScriptValue
    {
        /// <summary>
        /// 消息
        /// </summary>
        string GetScript();
    }

    /// <summary>
    /// 页面的分页数据
    /// </summary>
    public interface IWebPagerInfo
    {
        /// <summary>
        /// ReportPagerInfo clamps negative counts to 0.
        /// </summary>
        void SetRecordCount(int value);
        /// <summary>
        /// Not validated; ReportPagerInfo divides by this for its page count, so zero fails there
        /// when records exist.
        /// </summary>
        void SetPageSize(int value);

        int GetPageSize();
        /// <summary>
        /// Zero-based, so 0 is the first page.
        /// </summary>
        int GetActiveIndex();
    }
}
