/*
 * Records one file attached to a business document, which is identified by SheetType plus SheetId;
 * a document can therefore have several rows, each with its own integer FlowId. The user-facing
 * file name, memo and extension sit beside the server name and path of the stored file. OperId,
 * OperName and OperDate note who saved it and when.
 */
using System;
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.SysManagement
{
    /// <summary>
    /// 系统附件表 SysAttachment
    /// </summary>
    [Table("SysAttachment")]
    [Desc("系统附件表")]
    public class SysAttachment : Entity
    {
        [PK]
        [Desc("主键")]
        public int FlowId { set; get; }
        [Desc("单据类型")]
        public string SheetType { set; get; }
        [Desc("单据编号")]
        public string SheetId { set; get; }
        [Desc("文件备注")]
        public string FileMemo { set; get; }
        [Desc("文件名称")]
        public string FileName { set; get; }
        [Desc("文件服务名称")]
        public string FileServerName { set; get; }
        [Desc("文件服务路径")]
        public string FileServerPath { set; get; }
        [Desc("文件扩展名")]
        public string FileExtend { set; get; }
        [Desc("操作用户Id")]
        public string OperId { set; get; }
        [Desc("操作用户")]
        public string OperName { set; get; }
        [Desc("操作日期")]
        public DateTime OperDate { set; get; }
    }
}
