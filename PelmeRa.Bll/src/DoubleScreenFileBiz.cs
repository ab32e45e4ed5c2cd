/*
 * Maintains dual-screen display files and the stores each file applies to. Stores are kept as
 * separate rows through DoubleScreenFileDao. LoadDoubleScreenFile fills BranchList from those
 * rows. delDoubleScreenBranch clears them and AddDoubleScreenBranch adds one store at a time.
 * SaveDoubleScreenFile inserts or updates the file record itself and reports failure through
 * errMsg instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 双屏广告文件 业务逻辑
    /// </summary>
    public partial class DoubleScreenFileBiz : EntityBiz<DoubleScreenFileBiz, DoubleScreenFile>
    {
        /// <summary>
        /// 某类型(0 二维码, 1 Logo)的文件记录, 无则 null
        /// </summary>
        public virtual DoubleScreenFile LoadDoubleScreenByFileType(string fileType)
        {
            // If several records share the type, the first one returned is used.
            return Session.ListBy<DoubleScreenFile>("FileType", BaseUtil.VarToStr(fileType)).FirstOrDefault();
        }

        /// <summary>
        /// 文件记录及其适用门店
        /// </summary>
        public virtual DoubleScreenFile LoadDoubleScreenFile(string id)
        {
            DoubleScreenFile file = Session.Load<DoubleScreenFile>(id);
            // BranchList is replaced with a fresh list, so only stored stores appear, never
            // leftovers from the entity.
            file.BranchList = new List<string>();
            foreach (DataRow row in DbUtil.ConvertTable(Get<DoubleScreenFileDao>().LoadDoubleScreenBranchList(id)).Rows)
            {
                // Store ids are trimmed before they are added.
                file.BranchList.Add(BaseUtil.VarToStr(row["BranchId"]).Trim());
            }
            return file;
        }

        /// <summary>
        /// 以 SaveFileName 为文件名存入(新记录插入, 旧记录修改); 失败原因写入 errMsg
        /// </summary>
        public virtual void SaveDoubleScreenFile(DoubleScreenFile file, ref string errMsg)
        {
            // Any exception is caught and its message written to errMsg. On success errMsg keeps
            // whatever value the caller passed.
            try
            {
                // FileName is overwritten with SaveFileName before both insert and update.
                file.FileName = file.SaveFileName;
                if (file.IsNewEntity)
                {
                    Session.Insert(file);
                }
                else
                {
                    Session.Update(file);
                }
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
        }

        /// <summary>
        /// 加入适用门店
        /// </summary>
        public virtual void AddDoubleScreenBranch(string id, string branchId)
        {
            Get<DoubleScreenFileDao>().AddDoubleScreenBranch(id, branchId);
        }

        /// <summary>
        /// 清空适用门店
        /// </summary>
        public virtual void delDoubleScreenBranch(string id)
        {
            // Removes every store row for the file.
            Get<DoubleScreenFileDao>().DeleteDoubleScreenBranch(id);
        }
    }
}
