/*
 * Maps a BOM recipe header with its code, name and memo. Its component lines are the BOMEntry rows
 * whose SheetId matches, and they are read and replaced through Details.
 */
using System.Collections.Generic;
using LanteTec.Model;


namespace PelmeRa.Model
{
    /// <summary>
    /// BOM配方
    /// </summary>
    [Desc("BOM配方")]
    [Table("BOM")]
    public class BOM: Entity
    {
        #region 构造函数
        public BOM()
        { }
        #endregion

        #region 主表 BOM
        [PK]
        [Desc("BOM编码")]
        public string Id { get; set; }

        [Desc("BOM名称")]
        public string Name { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        #endregion

        #region 从表 BOMEntry
        /// <summary>
        /// The setter hands the whole list to SetChildren under the same "Details" key that the
        /// getter reads.
        /// </summary>
        [OneToMany("SheetId")]
        public List<BOMEntry> Details
        {
            get { return GetChildren<BOMEntry>("Details"); }
            set { SetChildren("Details", value); }
        }
        #endregion
    }
}
