/*
 * Holds one named system variable as a string value. The stocktaking totals query reads one of
 * these by Id, Stock_NoStockTakingItemDisposeWay.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 系统设置对象 
    /// </summary>
    [Desc("系统设置")]
    [Table("SysSetting")]
    public class SysSetting : Entity
    {
        #region property

        [PK]
        [Desc("系统变量代码")]
        public string Id { get; set; }

        [Title]
        [Desc("系统变量名称")]
        public string Name { get; set; }

        [Desc("变量值")]
        public string Value { get; set; }

        /// <summary>
        /// Kept as a plain string rather than a CharBool bool.
        /// </summary>
        [Desc("是否可修改")]
        public string ModifiableFlag { get; set; }

        [Desc("描述")]
        public string Description { get; set; }

        [Desc("所属菜单Id")]
        public string FuncId { get; set; }
        #endregion

    }
}
