/*
 * Manages records of uploaded files linked to a set of branches, through hooks that the sheet-page
 * base controller calls. New records get file type "2". Unless the user's branch property is "0"
 * or their super-grant flag is "1", a new record also gets the user's own operating branch. Branch
 * links travel in the entity as one semicolon-joined id string: loading builds it, with matching
 * names, from the stored list, and saving splits it back into link rows. Validation uses the same
 * user test to require a branch, and also requires a saved file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using PelmeRa.Web.Controllers;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using PelmeRa.Model.Retail;
using PelmeRa.Bll;

namespace PelmeRa.Web.Controllers.Retail
{
    public class data
    {
        public EvtatixBranchSet defaultParm { get; set; }
        public List<EvtatixBranchSet> list { get; set; }
    }
    public class DoubleScreenFileController : SheetPageController<DoubleScreenFile>
    {
        protected override String GetFuncId()
        {
            return "0403";
        }

        /// <summary>
        /// Adds browse, insert, delete and update rights to whatever the base power sets.
        /// </summary>
        protected override PowerItem GetLoadPower()
        {
            PowerItem powerItem = base.GetLoadPower();
            powerItem.CanBrowse = true;
            powerItem.CanInsert = true;
            powerItem.CanDelete = true;
            powerItem.CanUpdate = true;
            return powerItem;
        }
        protected override void OnNewEntity(DoubleScreenFile entity)
        {
            entity.FileType = "2";
            entity.BranchId = "";
            entity.BranchName = "";
            if (Sess.User.OperBranchProperty != "0" && Sess.User.SuperGrantFlag != "1")
            {
                entity.BranchId = Sess.User.OperBranchId;
                entity.BranchName = Sess.User.OperBranchName;
            }
            entity.OperDate = System.DateTime.Now;
            entity.OperId = Sess.User.ID;

        }
        protected override void OnLoadEntity(DoubleScreenFile entity)
        {
            // Loads each non-empty branch to rebuild the ids and names in the same order: list [A,
            // B] gives ";A;B", and dropping the first character gives "A;B".
            List<String> BranchList = DoubleScreenFileBiz.Proxy.LoadDoubleScreenFile(BaseUtil.VarToStr(entity.Id)).BranchList;
            entity.BranchId = String.Join(";", BranchList);
            if (BranchList != null && BranchList.Count > 0)
            {
                string branchId = "";
                string branchName = "";
                foreach (string item in BranchList)
                {
                    if (!String.IsNullOrEmpty(item))
                    {
                        Branch branch = BranchBiz.Proxy.Load(item);
                        branchId = branchId + ";" + item;
                        branchName = branchName + ";" + branch.Name;
                    }
                }
                entity.BranchId = branchId.Substring(1, branchId.Length - 1);
                entity.BranchName = branchName.Substring(1, branchName.Length - 1);
            }
            // Copied so that validation treats the existing upload as present.
            entity.SaveFileName = entity.FileName;
        }
        protected override ObjResult OnValidate(DoubleScreenFile entity)
        {
            // Status stays 0, with a message, on any failed check; only passing every check sets
            // it to 1.
            var result = new ObjResult { Status = 0, Msg = "" };

            if (BaseUtil.IsEmpty(entity.BranchId) && Sess.User.OperBranchProperty != "0" && Sess.User.SuperGrantFlag != "1")
            {
                result.Msg = "请选择使用门店！";
                return result;
            }

            if (BaseUtil.IsEmpty(entity.SaveFileName))
            {
                result.Msg = "请上传文件！";
                return result;
            }

            result.Status = 1;
            return result;
        }
        protected override void OnSaveEntity(DoubleScreenFile entity)
        {

            // Null becomes "" so Split has a string to work on.
            entity.BranchId = entity.BranchId ?? "";

            // Old links are deleted before non-empty ids are re-added: "A;;B" stores A and B, and
            // "" clears every link.
            DoubleScreenFileBiz.Proxy.delDoubleScreenBranch(entity.Id.ToString());
            var BranchId = entity.BranchId.Split(';');
            if (BranchId.Length != 0)
            {
                var tempList = new List<string>();
                foreach (var str in BranchId)
                {
                    if (str != "")
                    {
                        tempList.Add(str);
                        DoubleScreenFileBiz.Proxy.AddDoubleScreenBranch(entity.Id.ToString(), str);
                    }
                }
                entity.BranchList = tempList;
            }

        }
    }
}
