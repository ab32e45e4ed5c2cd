/*
 * Assigns documents to member classes the same way role grants are replaced: it deletes all grants
 * for the sheet Id and then inserts one grant per class Id. BatchSave instead hands the sheet Id
 * and a list of grant objects to the DAO in a single call.
 */
using System.Collections.Generic;
using PelmeRa.Dal;
using PelmeRa.Model;
using LanteTec.Bll;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 单据会员类别授权表 的摘要说明。
    /// </summary>

    public class SheetVipClsGrantBiz : EntityBiz<SheetVipClsGrantBiz, SheetVipClsGrant>
    {
        /// <summary>
        /// 批量插入会员类别授权
        /// </summary>
        [Transaction]
        public virtual void InsertSheetVipClsIdGrant(string SheetId, string SheetType, List<string> VipClsId)
        {
            // Deleting first makes the call replace the sheet's grants, and an empty VipClsId list
            // leaves none.
            this.Get<SheetVipClsGrantDao>().delete(SheetId);
            foreach (string id in VipClsId)
            {
                this.Get<SheetVipClsGrantDao>().InsertSheetVipClsIdGrant(SheetId, SheetType, id);

            }
        }

        /// <summary>
        /// 单个插入会员类别授权
        /// </summary>
        public virtual void InsertSheetVipClsIdGrantZero(string SheetId, string SheetType, string VipClsId)
        {
            // Does the same delete-then-insert for one class Id, but without the Transaction
            // attribute that the batch version carries.
            this.Get<SheetVipClsGrantDao>().delete(SheetId);
            this.Get<SheetVipClsGrantDao>().InsertSheetVipClsIdGrant(SheetId, SheetType, VipClsId);

        }

        /// <summary>
        /// 查询指定编号的单据会员类别授权
        /// </summary>
        public virtual System.Data.DataTable SelectSheetVipClsIdGrant(string id)
        {
            return ZalvoRa.Core.DbUtil.ConvertTableFromReader(this.Get<SheetVipClsGrantDao>().SelectSheetVipClsIdGrant(id));
        }



        public virtual void BatchSave(string sheetId, List<SheetVipClsGrant> list)
        {
            this.Get<SheetVipClsGrantDao>().BatchSave(sheetId, list);
        }

       
    }
}
