/*
 * Serves a list page of DeliveryWay records and keeps each record's branch links, stored as
 * DeliveryWayEntry rows, in step with a semicolon-delimited BranchIds string. OnLoadPage builds
 * that string from the rows ListAll returns, OnValidate checks it, and OnSaveEntity replaces the
 * stored rows with its contents. OnGetData turns the same rows into a readable branch list per
 * record, and OnSqlFilter builds the WHERE clause for list queries, matching branches through an
 * EXISTS subquery on DeliveryWayEntry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Data;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Bll.Delivery;
using PelmeRa.Model.Delivery;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
namespace PelmeRa.Web.Controllers.Delivery
{
    public class DeliveryWayController : ListPageController<DeliveryWay>
    {
        #region GetFuncId
        protected override string GetFuncId()
        {
            return "0781";
        }
        #endregion

        #region OnGetData
        protected override object OnGetData(EntityParams ps)
        {
           
            List<DeliveryWay> DeliveryWayList=DeliveryWayBiz.Proxy.ListByParams(ps);
            // Each record triggers its own ListAll query; rows (01, North) and (02, South) give
            // "[01]North-[02]South" once TrimEnd drops the trailing dash.
            foreach (var item in DeliveryWayList)
            {
               System.Text.StringBuilder sb=new StringBuilder();
               DataTable table= DeliveryWayBiz.Proxy.ListAll(item.Id);
               for (int i = 0; i < table.Rows.Count; i++)
               {
                   DataRow dr = table.Rows[i];
                   sb.Append("[" + dr["BranchId"].ToString().Trim() + "]" + dr["BranchName"].ToString().Trim() + "-");
               }
               item.BranchNames = sb.ToString().TrimEnd(new char[]{'-'});
            }
            return DeliveryWayList;
        }
        #endregion

        #region 装载实体
        protected override object OnLoadPage(DeliveryWay entity)
        {
            DataTable table=DeliveryWayBiz.Proxy.ListAll(entity.Id);
            StringBuilder sb= new StringBuilder();
            // The leading ";" wraps every id in semicolons, so two rows give ";01;02;", while an
            // empty table gives ";", whose length of 1 OnValidate reads as no branch chosen.
            sb.Append(";");
            for (int i = 0; i < table.Rows.Count; i++)
            {
                DataRow dr = table.Rows[i];
                sb.Append(dr["BranchId"].ToString().Trim() + ";");
            }
            entity.BranchIds = sb.ToString();
            return new {BranchIds = table};
        }
        #endregion


        #region 表格数据过滤
        /// <summary>
        /// 表格数据过滤
        /// </summary>
        /// <param name="DeliveryWay"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic DeliveryWay)
        {
            // " 1=1 " lets every later condition be appended with a leading " and " whether or not
            // an earlier one was added.
            string SqlWhere = " 1=1 ";

            if ((DeliveryWay.Id) != null && (DeliveryWay.Id) != "")
            {
                SqlWhere += " and Id like '%" + Convert.ToString(DeliveryWay.Id).Replace("'", "''") + "%'";
            }

            if ((DeliveryWay.BranchId) != null && (DeliveryWay.BranchId) != "")
            {
                // The {where} token is left for SqlUtil.AndOneOrManySql, which receives the sql by
                // ref; "bh.Id=a.Id" ties the subquery to the outer row aliased a.
                string sql = " select 1 from DeliveryWayEntry bh {where} bh.Id=a.Id";
                SqlUtil.AndOneOrManySql(ref sql, "bh.BranchId", BaseUtil.VarToStr(DeliveryWay.BranchId.Value));
                SqlWhere += " and exists (" + sql + ") ";
            }



            return SqlWhere;
        }
        #endregion

        #region 保存前校验
        protected override ObjResult OnValidate(DeliveryWay entity)
        {
            ObjResult result=new ObjResult();
            result.Status = 0;
            // Id uniqueness is checked only for new records, while the name check runs on every
            // save and receives the record's Id with the decoded name.
            if (entity.IsNewEntity && DeliveryWayBiz.Proxy.IsExistId(entity.Id))
            {
                result.Msg = "线路编码已经存在。";
                return result;
            }
            if (DeliveryWayBiz.Proxy.IsExistName(entity.Id, BaseUtil.DecodeKeyAsStr(entity.Name)))
            {
                result.Msg = "线路名称已经存在。";
                return result;
            }
            // Status stays 0 on every early return, so only a string longer than ";" whose
            // branches all pass reaches Status 1.
            if (entity.BranchIds.Length > 1)
            {
                string[] BranchIds = entity.BranchIds.Split(new char[] {';'});

                foreach (string item in BranchIds)
                {
                    
                    // Split on ";01;02;" yields empty strings at both ends, which are skipped; the
                    // first branch already planned in another route ends validation.
                    if (!string.IsNullOrEmpty(item))
                    {
                        if (DeliveryWayBiz.Proxy.IsExistPlan(entity.Id, item.Trim()))
                        {
                            result.Msg = "该机构" + item.Trim() + "已经存在其他路线。";
                            return result;
                        }
                    }
                    
                    
                }
                result.Status = 1;
                return result;
            };
            result.Msg = "请选择机构！";
            return result;

        }

        #endregion

        #region 删除前校验
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult result=new ObjResult();
            // An empty or null message from ValiteDelete means the delete may proceed.
            result.Msg = DeliveryWayBiz.Proxy.ValiteDelete(id);
            if (!string.IsNullOrEmpty(result.Msg))
            {
                result.Status = 0;
                return result;
            }
            result.Status = 1;
            return result;
        }
        #endregion

        #region 真实保存

        protected override void OnSaveEntity(DeliveryWay entity)
        {
            if (entity.IsNewEntity)
            {
                entity.Id = BaseUtil.VarToStr(entity.Id);
            }
           
            entity.Name = BaseUtil.DecodeKeyAsStr(entity.Name); 
            // Removing all existing entry rows first makes the save a full replacement; without
            // it, deselected branches would stay linked.
            DeliveryWayBiz.Proxy.DeleteDeliveryWayEntryId(entity.Id);
            if (entity.BranchIds.Length > 1)
            {
                string[] BranchIds = entity.BranchIds.Split(new char[] { ';' });
                int i = 0;
                foreach (string item in BranchIds)
                {
                   
                    if (!string.IsNullOrEmpty(item))
                    {
                        // The counter rises only for non-empty ids, so ";01;02;" inserts (Id, 1,
                        // "01") and (Id, 2, "02").
                        i += 1;
                        DeliveryWayBiz.Proxy.DeliveryWayInsert(entity.Id,i, item.Trim());
                    }
                    
                }
            }



        }
        #endregion
    }
}
