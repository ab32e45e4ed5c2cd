/*
 * Fills the hooks that SheetPageController<BulletinContent> calls for bulletin content. The list
 * page and the edit page both get every bulletin type. New records are stamped with the session
 * user and a branch scope flag, and validation checks the title length and the branch list.
 * Loading normalizes the stored branch ids, and saves and deletes both broadcast a notification.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll.CRM;
using PelmeRa.Model;
using PelmeRa.Model.CRM;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Bll;

namespace PelmeRa.Web.Controllers.CRM
{
    public class BulletinContentController : SheetPageController<BulletinContent>
    {
        protected override string GetFuncId()
        {
            return "1102";
        }


        protected override object OnLoadListPage()
        {
            return new { BulletinType = BulletinTypeBiz.Proxy.ListAll() };
        }

        protected override object OnLoadPage(BulletinContent entity)
        {
            return new { BulletinType = BulletinTypeBiz.Proxy.ListAll() };
        }

        /// <summary>
        /// Only new records get defaults, so existing bulletins keep their stored Oper and
        /// OperName. BranchFlag becomes "1" when the user's OperBranchProperty is "6" or "8", and
        /// "0" otherwise.
        /// </summary>
        protected override void OnNewEntity(BulletinContent entity)
        {
            if (entity.IsNewEntity)
            {
                if (Sess.User.OperBranchProperty == "6" || Sess.User.OperBranchProperty == "8")
                {
                    entity.BranchFlag = "1";
                }
                else
                {
                    entity.BranchFlag = "0";
                }
                entity.Oper = Sess.User.ID;
                entity.OperName = Sess.User.Name;
                entity.OperDate = DateTime.Now;
            }
        }

        /// <summary>
        /// A flag of "1" limits the bulletin to listed branches, so it needs a non-empty BranchId.
        /// Status 1 with an empty message means the entity passed.
        /// </summary>
        protected override ObjResult OnValidate(BulletinContent entity)
        {
            if (entity.Ttitle.Length > 50)
            {
                return new ObjResult() { Msg = "标题长度不能超过50位字符(25个汉字)。", Status = 0 };
            }
            if (entity.BranchFlag == "1" && string.IsNullOrEmpty(entity.BranchId))
            {
                return new ObjResult() { Msg = "机构范围选择指定门店时，机构列表不能为空！", Status = 0 };
            }
            return new ObjResult() { Msg = "", Status = 1 };
        }

        protected override BulletinContent LoadEntity(string id)
        {
            EntityParams entityParams = new EntityParams();
            // Single quotes in the id are doubled so the value stays inside the SQL string
            // literal. A null id becomes an empty string.
            entityParams.SqlFilter = " a.FlowId='" + (id ?? "").Replace("'", "''") + "'  ";
            List<BulletinContent> bulletinlist = new List<BulletinContent>();
            // When no row matches, this blank entity is returned instead of null.
            BulletinContent entity = new BulletinContent();
            bulletinlist = BulletinContentBiz.Proxy.ListByParams(entityParams);
            if (bulletinlist != null && bulletinlist.Count > 0)
            {
                entity = bulletinlist[0];
                // For example ",A01,B02," becomes ";A01;B02;" and then "A01;B02" once the outer
                // semicolons are trimmed.
                entity.BranchId = entity.BranchId.Replace(',', ';').Trim().Trim(';');

                entity.BranchName = CommonBiz.Proxy.GetPickNamesByIds3("Branch", "Name", entity.BranchId.Trim(';').Split(';'));

                // A record with no branches is treated as unscoped even if it was stored with flag
                // "1".
                if (string.IsNullOrEmpty(entity.BranchId))
                {
                    entity.BranchFlag = "0";
                }
            }
            return entity;
        }


        /// <summary>
        /// OperDate is refreshed on every save. An unscoped bulletin has its branch list cleared so
        /// leftover ids are not stored.
        /// </summary>
        protected override void OnSaveEntity(BulletinContent entity)
        {
            entity.OperDate = DateTime.Now;
            if (entity.BranchFlag == "0")
            {
                entity.BranchId = "";
            }
        }


        /// <summary>
        /// Saves and deletes send the same "GetNewBulletinContent" message through
        /// FleckServer.SendMsgToAll.
        /// </summary>
        protected override void OnSaveAfter(BulletinContent entity)
        {
            FleckServer.SendMsgToAll("GetNewBulletinContent");
        }

        protected override void OnDeleteAfter(string id)
        {
            FleckServer.SendMsgToAll("GetNewBulletinContent");
        }
    }
}
