/*
 * Manages bulletin type records: lookups by id or name, listing, and guarded deletion. Delete
 * refuses two reserved keys, then asks the shared CheckDelete procedure whether any bulletin uses
 * the key, and removes the row only on a clear result. StrDelete and IsUse go straight to
 * BulletinTypeDao.
 */
using System;
using System.Collections.Generic;
using LanteTec.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Model;
using PelmeRa.Dal.CRM;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 公告类型.
    /// </summary>
    public class BulletinTypeBiz : EntityBiz<BulletinTypeBiz, BulletinType>
    {
        /// <summary>
        /// 是否存在类型Id的记录.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual bool IsExistId(string id)
        {
            id = BaseUtil.VarToStr(id);
            BulletinType bulletinType = Session.SearchBy<BulletinType>("Id", id);
            // VarToStr normalizes the id before the lookup, and a found record counts only when
            // its own Id converts to a non-empty string.
            return bulletinType != null && BaseUtil.VarToStr(bulletinType.Id) != "";
        }

        /// <summary>
        /// 是否存在类型名称的记录.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public virtual bool IsExistName(string id, string name)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);
            BulletinType bulletinType = Session.SearchBy<BulletinType>("Name", name);
            // True only when a different record holds the name. A match whose Id equals the given
            // id, ignoring case, is the record being edited and does not count. Example: type "T1"
            // named "News" gives false for ("t1","News") and true for ("T2","News").
            return bulletinType != null && BaseUtil.VarToStr(bulletinType.Id) != "" &&
                BaseUtil.VarToStr(bulletinType.Id).ToLower() != BaseUtil.VarToStr(id).ToLower();
        }

        /// <summary>
        /// 物理删除.
        /// </summary>
        /// <param name="key"></param>
        public override void Delete(string key)
        {
            // These two keys are refused before any database call.
            if (key == "CXD" || key == "SYS")
            {
                throw new Exception("该公告类别，不能删除!");
            }
            CheckDelete cd = new CheckDelete();
            cd.Type = "BulletinType";
            cd.KeyValue = key;
            Session.ExecProc(cd);
            // -1 means the type is in use and raises an error, and 1 deletes the row. Any other
            // value returns without deleting or raising.
            int result = cd.RetParm;
            if (result == -1)
            {
                throw new Exception("类别编码[" + key + "]已被公告信息使用，不能删除!");
            }
            else if (result == 1)
            {
                Session.Delete<BulletinType>(key);
            }

          
        }
        /// <summary>
        /// 得到公告类型列表
        /// </summary>
        /// <returns></returns>
        public virtual List<BulletinType> ListAll()
        {
            return Session.ListAll<BulletinType>();
        }

        /// <summary>
        /// 批量删除公告类型
        /// </summary>
        /// <param name="id"></param>
        public virtual void StrDelete(string id)
        {
            Get<BulletinTypeDao>().Delete(id);
        }

        /// <summary>
        /// 判断使用用公告类型：0：没有被应用；1：被应用
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public virtual int IsUse(string key)
        {
            return Get<BulletinTypeDao>().IsUse(key);
        }
    }
}
