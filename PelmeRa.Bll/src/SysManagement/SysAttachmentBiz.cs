/*
 * Reads, saves and deletes the attachment records of a sheet through SysAttachmentDao. Saving
 * builds one INSERT text per attachment, quotes every value with SqlText and sends the whole batch
 * to the DAO in a single call.
 */
namespace PelmeRa.Bll.SysManagement {
    using System;
    using System.Text;
    using PelmeRa.Model.SysManagement;
    using PelmeRa.Dal.SysManagement;
    using PelmeRa.Dal;
    using LanteTec.Bll;
    using ZalvoRa.Core;
    using System.Collections.Generic;

    /// <summary>
    /// 附件信息业务逻辑
    /// </summary>
    public class SysAttachmentBiz : EntityBiz<SysAttachmentBiz, SysAttachment> {
        /// <summary>
        /// 获取单据附件
        /// </summary>
        /// <param name="sheetId">获取单据附件的 SheetId </param>
        public virtual List<SysAttachment> GetAttachmentData(string sheetId) {
            return Get<SysAttachmentDao>().GetAttachmentData(sheetId);
        }
        /// <summary>
        /// 保存单据附件信息
        /// </summary>
        /// <param name="listAttachment">单据附件列表</param>
        [LanteTec.Bll.TransactionAttribute]
        public virtual void InsrtListData(List<SysAttachment> listAttachment) {
            StringBuilder strb = new StringBuilder();
            foreach (SysAttachment attach in listAttachment) {
                // The N prefix makes the file name, server name, server path, memo and operator
                // name Unicode literals. The other five values are plain quoted strings.
                string query = @"
                INSERT  INTO dbo.SysAttachment
                ( SheetType , SheetId ,FILENAME , FileServerName ,
                  FileServerPath , FileMemo ,FileExtend ,OperId ,OperName ,OperDate )
                VALUES  ('{0}','{1}',N'{2}',N'{3}',N'{4}',N'{5}','{6}','{7}',N'{8}','{9}')";
                // For example, a FileName of a'b.txt becomes N'a''b.txt'. A null field is written
                // as an empty string rather than NULL, and OperDate is written as its ToString
                // text.
                query = string.Format(query, SqlText(attach.SheetType), SqlText(attach.SheetId), SqlText(attach.FileName), SqlText(attach.FileServerName),
                                 SqlText(attach.FileServerPath), SqlText(attach.FileMemo), SqlText(attach.FileExtend), SqlText(attach.OperId),
                                 SqlText(attach.OperName), SqlText(attach.OperDate));
                strb.AppendLine(query);
            }
            string strsqlInsert = strb.ToString();
            // An empty list produces an empty string, so no DAO call is made.
            if (!string.IsNullOrEmpty(strsqlInsert)) {
                Get<SysAttachmentDao>().InsertAttachments(strsqlInsert);
            }
        }
        /// <summary>
        /// SQL 字符串字面量中的单引号转义
        /// </summary>
        private static string SqlText(object value) {
            // Doubles each single quote so the value stays inside its quoted literal, and maps
            // null to an empty string.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
        /// <summary>
        /// 删除单据附件
        /// </summary>
        /// <param name="sheetId">当前单据号</param>
        public virtual void DelAttachmentBySheetId(string sheetId) {
            Get<SysAttachmentDao>().DelAttachmentBySheetId(sheetId);
        }
    }
}
