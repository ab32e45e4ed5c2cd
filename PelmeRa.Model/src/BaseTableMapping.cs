using LanteTec.Model;

namespace PelmeRa.Model
{
     /// <summary>
	/// 基础表映射
	/// </summary>
    [TableAttribute("BaseTableMapping")]
    [DescAttribute("基础表映射")]
	public class BaseTableMapping : LanteTec.Model.Entity
    {
        #region Id
        /// <summary>
        /// Id
        /// </summary>
        [PKAttribute]
        [DescAttribute("Id")]
        public int Id { get; set; }
        #endregion

        #region 主键
        /// <summary>
        /// 主键
        /// </summary>
        [DescAttribute("主键")]
        public string MapKey { get; set; }
        #endregion

        #region 表编码
        /// <summary>
        /// 表编码
        /// </summary>
        [DescAttribute("表编码")]
        public string TableCode { get; set; }
        #endregion

        #region 表名
        /// <summary>
        /// 表名
        /// </summary>
        [DescAttribute("表名称")]
        public string TableName { get; set; }
        #endregion
        #region 备注
        /// <summary>
        /// 备注
        /// </summary>
        [DescAttribute("备注")]
        public string Mome { get; set; }
        #endregion
        #region 对应键值
        /// <summary>
        /// 对应键值Id
        /// </summary>
        [CalcAttribute]
        [DescAttribute("对应键值")]
        public int primaryKeyID { get; set; }
        #endregion
        #region 对应键值
        /// <summary>
        /// 对应键值
        /// </summary>
        [DescAttribute("对应键值")]
        public string primaryKey { get; set; }
        #endregion
        #region 对应父级键值
        /// <summary>
        /// 对应父级键值
        /// </summary>
        [DescAttribute("对应父级键值")]
        public string parentPrimaryKey { get; set; }
        #endregion
    }
}
