using System;
using LanteTec.Model;

namespace PelmeRa.Model.CRM
{
    #region 公告管理

    /// <summary>
    /// 公告管理
    /// </summary>
    [Table("BulletinContent")]
    [Desc("文件")]
    public class Accessories : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        public double Id { get; set; }
        /// <summary>
        /// 文件
        /// </summary>		
        [Desc("文件")]
        public string Doetitle { get; set; }

        /// <summary>
        /// 上传时间
        /// </summary>		
        [Desc("上传时间")]
        public DateTime CreateDate { get; set; }
    }

    #endregion
}
