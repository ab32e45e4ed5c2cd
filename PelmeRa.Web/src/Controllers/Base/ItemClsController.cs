/*
 * Serves the item category tree and its edit page. It builds tree rows, a filter clause and a
 * nested full tree, checks saves and deletes, fills defaults for new categories, and loads and
 * saves each category's store scope. Category codes are hierarchical: a child code is its parent's
 * code plus LevelLength characters, where LevelLength is read lazily from the
 * "Base_ItemCls_LevelLength" setting. For any operator whose GrantItemClsFlag is not "1", every
 * query is narrowed to categories whose id starts with an id granted to that operator in
 * OperatorItemClsGrant.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;

using ZalvoRa.Core;

using GalvaVio.Web;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using PelmeRa.Web.Controllers.Base;

namespace PelmeRa.Web.Controllers.Base
{
    public class ItemClsController
        : PelmeRa.Web.Controllers.Page.TreePageController<Model.BaseInfo.ItemCls>
    {
        /// <summary>
        /// Cached per-level code length. A value of 0 means not loaded yet, so LevelLength reads
        /// the setting again on every access if the setting itself yields 0.
        /// </summary>
        private int _levelLength = 0;

        protected override string GetFuncId()
        {
            return "0106";
        }
        public override DataTable GetTreeData(string id)
        {
            string strFlag = "";
         
            // The grant subquery matches by prefix: a granted "01" admits "01", "0101" and
            // "010102". RTRIM strips trailing padding so the '%' wildcard follows the code
            // directly.
            if (Sess.User.GrantItemClsFlag != "1")
            {
                strFlag = string.Format(
                     @"  (SELECT distinct ItemCls.id FROM dbo.OperatorItemClsGrant inner join ItemCls on ItemCls.id like RTRIM( OperatorItemClsGrant.ItemClsId)+'%'
																			        WHERE OperatorItemClsGrant.OperId={0}  ) "
					 , SqlUtil.GetSQLValue(Sess.User.ID));
            }

            // The subquery is passed wrapped in parentheses, or as "" when the operator is
            // unrestricted.
            return
                   EntityBiz<ItemClsBiz, Model.BaseInfo.ItemCls>.Proxy.ListForTreeAsyn(id, strFlag);
        }

        /// <summary>
        /// Applies the same grant restriction as the string overload, but ignores obj and always
        /// lists from the root id "".
        /// </summary>
        public override DataTable GetTreeData(object obj)
        {
            string strFlag = "";
           
            if (Sess.User.GrantItemClsFlag != "1")
            {
                strFlag = string.Format(
                     @"  (SELECT distinct ItemCls.id FROM dbo.OperatorItemClsGrant inner join ItemCls on ItemCls.id like RTRIM( OperatorItemClsGrant.ItemClsId)+'%'
																			        WHERE OperatorItemClsGrant.OperId={0}  ) "
					 , SqlUtil.GetSQLValue(Sess.User.ID));
            }
            return
                 EntityBiz<ItemClsBiz, Model.BaseInfo.ItemCls>.Proxy.ListForTreeAsyn("", strFlag);
        }

        protected override string OnTreeFilter(object obj)
        {
            string strFilter = "";

            // Only an "Id" key adds a clause: the ids returned by Bi_Fn_Get_ItemCls for that
            // value, plus the value itself. Every other key is ignored.
            foreach (KeyValuePair<string, JToken> filterEntry in (JObject)obj)
            {
                if (filterEntry.Key == "Id")
                {
                    strFilter = " and (a.id in(select * from dbo.Bi_Fn_Get_ItemCls(" + SqlUtil.GetSQLValue(filterEntry.Value) + ")) or a.Id=" + SqlUtil.GetSQLValue(filterEntry.Value) + ")";
                }
            }

            // The grant clause is appended after any Id clause. Each part begins with " and" so
            // the caller can attach the result to an existing condition.
            if (Sess.User.GrantItemClsFlag != "1")
            {
                strFilter += string.Format(" and a.Id IN (SELECT distinct ItemCls.id FROM dbo.OperatorItemClsGrant inner join ItemCls on ItemCls.id like RTRIM( OperatorItemClsGrant.ItemClsId)+'%'\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tWHERE OperatorItemClsGrant.OperId={0} ) "
					 , SqlUtil.GetSQLValue(Sess.User.ID));
            }
            return strFilter;
        }

        [System.Web.Http.HttpPost]
        public object GetFullTree()
        {
            string flagFilter = "";

            if (Sess.User.GrantItemClsFlag != "1")
            {
                flagFilter = string.Format(
                     @"  SELECT distinct ItemCls.id FROM dbo.OperatorItemClsGrant inner join ItemCls on ItemCls.id like RTRIM( OperatorItemClsGrant.ItemClsId)+'%'
																			        WHERE OperatorItemClsGrant.OperId={0}  "
					 , SqlUtil.GetSQLValue(Sess.User.ID));
            }

            // Parentheses are added only for a non-empty subquery, so unrestricted callers still
            // pass "".
            if (!BaseUtil.IsEmpty(flagFilter))
            {
                flagFilter = string.Format("({0})", flagFilter);
            }

            var treelist = (from a in EntityBiz<ItemClsBiz, Model.BaseInfo.ItemCls>.Proxy.ListForTreeAll("", flagFilter).AsEnumerable()
                            select new ItemClsTemp()
                            {
                                Id = a.Field<string>("Id"),
                                Name = a.Field<string>("Name"),
                                ParentId = a.Field<string>("ParentId")
                            }).ToList();

            // Rows are grouped by ParentId so each node can pick up its direct children by its own
            // Id.
            var gp = from a in treelist group a by a.ParentId;

            // Children lists hold the same objects as treelist, so the nesting reaches any depth.
            // For example, rows 01 (no parent), 0101 (parent 01) and 010101 (parent 0101) give
            // 01.children=[0101] and 0101.children=[010101]. Leaves keep children as null.
            treelist.ForEach(a =>
            {
                if (gp.Where(x => x.Key == a.Id).Count() > 0)
                    a.children = gp.Where(x => x.Key == a.Id).FirstOrDefault().ToList();
            });

            // Only nodes with a blank ParentId are returned as roots. A node whose parent was
            // filtered out by the grant restriction is neither a root nor attached anywhere, so it
            // does not appear.
            return treelist.Where(a => String.IsNullOrWhiteSpace(a.ParentId)).ToList();
        }

        protected override Models.ObjResult OnValidate(PelmeRa.Model.BaseInfo.ItemCls entity)
        {
            Models.ObjResult result = new PelmeRa.Web.Models.ObjResult();
            // Status stays 0 (failure) until every check has passed. Each failed check returns at
            // once with its message.
            result.Status = 0;
            
            //新增提交数据
            if (entity.IsNewEntity)
            {
                //编码存在
                if (EntityBiz<ItemClsBiz,PelmeRa.Model.BaseInfo.ItemCls>.Proxy.IsExistId(ZalvoRa.Core.BaseUtil.VarToStr(entity.Id)))
                {
                    result.Msg = "类别编码已经存在！";
                    return result;
                }
                else
                {
                    //验证编码长度
                    if (!string.IsNullOrEmpty(BaseUtil.VarToStr(entity.ParentId)))
                    {
                        // Only the length is compared. With LevelLength 2 and parent "01", the new
                        // id must be 4 characters long; a root id must be exactly 2.
                        if (BaseUtil.VarToStr(entity.Id).Length != LevelLength + BaseUtil.VarToStr(entity.ParentId).Length)
                        {
                            result.Msg = "商品类别编码每级编码位数为：" + LevelLength + "位";
                            return result;
                        }
                    }
                    else
                    {
                        if (BaseUtil.VarToStr(entity.Id).Length != LevelLength)
                        {
                            result.Msg = "商品类别编码每级编码位数为：" + LevelLength + "位";
                            return result;
                        }
                    }
                }
            }
            else
            {
                //上级类别
                ItemCls kind = EntityBiz<ItemClsBiz,PelmeRa.Model.BaseInfo.ItemCls>.Proxy.SearchById(entity.ParentId);

                // For an existing category, the chosen parent is loaded. The save is rejected when
                // that parent's own parent is this category, which blocks a direct two-node loop.
                if (kind != null && kind.ParentId == entity.Id)
                {
                    result.Msg = "该类别上级编码不能为：" + entity.ParentId;
                    return result;
                }
            }

            //名称存在
            if (EntityBiz<ItemClsBiz,PelmeRa.Model.BaseInfo.ItemCls>.Proxy.IsExistName(entity.Id, ZalvoRa.Core.BaseUtil.VarToStr(entity.Name)))
            {
                result.Msg = "类别名称已经存在！";
                return result;
            }

            result.Status = 1;
            return result;
        }

        protected override Models.ObjResult OnDeleteValidate(string id)
        {
            Models.ObjResult result = new Models.ObjResult
            {
                Status = 0,
                Msg = ""
            };

            string errMsg = "";
            // Whatever message CheckDelete reports through errMsg becomes the result message.
            if (!EntityBiz<ItemClsBiz,PelmeRa.Model.BaseInfo.ItemCls>.Proxy.CheckDelete(id, out errMsg))
            {
                result.Msg = errMsg;
                return result;
            }
            result.Status = 1;
            return result;

        }

        protected override void OnNewEntity(PelmeRa.Model.BaseInfo.ItemCls entity)
        {
            // The parent code comes from the current request; a null value creates a root
            // category.
            string id = PelmeRa.Web.Global.ExtSessions.Request(this).ParentId;

            if (id != null)
            {
                //级次
                int Levels = BaseUtil.VarToInt(EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Base_ItemCls_Levels").Value);

                // A child is offered only while the parent sits above the deepest level. With
                // Levels 3 and LevelLength 2, parent "0101" (4 characters) gets a child with a
                // generated code, while parent "010101" results in a root entity with ParentId "".
                if (id.Length < Levels * LevelLength)
                {
                    entity.ParentId = id;
                    entity.PName = EntityBiz<ItemClsBiz, ItemCls>.Proxy.Load(id).Name;
                    entity.Id = this.ExecAutoRegionNo(id);
                }
                else
                {
                    entity.ParentId = "";
                }
            }
            else
            {
                entity.ParentId = "";
            }

            ///负库存方式默认禁止                    
            entity.StockNegative = "4";
        }

        protected override void OnLoadEntity(PelmeRa.Model.BaseInfo.ItemCls entity)
        {
            EntityParams param = new EntityParams();
            // Reads every store scope row stored for this category.
            param.SqlFilter = " 1=1 and ItemClsId =" + SqlUtil.GetSQLValue(entity.Id);
            List<Model.BaseInfo.ItemClsManageScope> arys = EntityBiz<ItemClsManageScopeBiz, ItemClsManageScope>.Proxy.ListByParams(param);

            string ids = "";
            if (arys.Count > 0)
            {
                foreach (PelmeRa.Model.BaseInfo.ItemClsManageScope mgs in arys)
                {
                    ids = ids + ";" + mgs.ScopeId;
                }

                //所有门店id
                entity.ScopeId = ids.Substring(1, ids.Length - 1);

                EntityParams prams = new EntityParams();
                // The ids are re-queried as 'A','B' against BranchManageScope. ScopeId therefore
                // keeps only ids found there, and scopesName lists their names in the same order.
                // If none are found, both fields become "".
                prams.SqlFilter = " 1=1 and a.id in ( '" + entity.ScopeId.Replace(";", "','") + "')";

                List<Model.BranchManageScope> objs = EntityBiz<BranchManageScopeBiz, BranchManageScope>.Proxy.ListByParams(prams);
                ids = "";
                string names = "";
                foreach (PelmeRa.Model.BranchManageScope t in objs)
                {
                    ids = ids + ";" + t.Id;
                    names = names + ";" + t.Name;
                }
                //所有门店id
                entity.ScopeId = ids.Length > 0 ? ids.Substring(1, ids.Length - 1) : "";

                //所有门店名称
                entity.scopesName = names.Length > 0 ? names.Substring(1, names.Length - 1) : "";
            }
        }

        protected override void OnSaveEntity(PelmeRa.Model.BaseInfo.ItemCls entity)
        {
            if (entity.IsNewEntity)
            {
                //影响参数             
                PelmeRa.Model.SysSetting levelSett = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Base_ItemCls_Levels");

                PelmeRa.Model.SysSetting levelLenSett = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Base_ItemCls_LevelLength");

                ///级次从配置中取

                if (entity.ParentId == "QS")
                    entity.Level = "2";
                else {
                    int lev = EntityBiz<ItemClsBiz, PelmeRa.Model.BaseInfo.ItemCls>.Proxy.GetItemClsLevelById(BaseUtil.DecodeKeyAsStr(entity.ParentId));
                    entity.Level = BaseUtil.VarToStr(lev + 1);

                    //当最后一级的标记 当前级数+1=总级数 说明是最后级数
                    if (BaseUtil.VarToInt(lev + 1) == BaseUtil.VarToInt(levelSett.Value))
                    {
                        entity.BottomClsFlag = true;
                    }
                }

                //委托新增类别授权给当前操作员   
                EntityBiz<ItemClsBiz, PelmeRa.Model.BaseInfo.ItemCls>.Proxy.InsertOperatorGrantItemCls(entity.Id);
            }

            //类别管理范围

            List<string> scopeIds = new List<string>();

            // An empty ScopeId yields an empty list, which is still passed to Save_Before for both
            // new and existing categories.
            if (!string.IsNullOrEmpty(entity.ScopeId))
            {
                foreach (string id in entity.ScopeId.Split(';'))
                {
                    scopeIds.Add(id);
                }
            }
            //删除类别管理范围

            EntityBiz<Bll.BaseInfo.ItemClsManageScopeBiz, PelmeRa.Model.BaseInfo.ItemClsManageScope>.Proxy.Save_Before(entity.Id, scopeIds);

            // Any value other than true maps to "0". The flags, together with StockNegative, are
            // pushed to UpdatePosSale on every save.
            string clsPosSale = entity.PosSale == true ? "1" : "0";
            string posKitchenPrint = entity.PosKitchenPrint == true ? "1" : "0";
            //询价标识
            string EnquiryFlag = entity.EnquiryFlag == true ? "1" : "0";
            
            //更新商品中该类别的POS销售设置
            EntityBiz<ItemClsBiz, PelmeRa.Model.BaseInfo.ItemCls>.Proxy.UpdatePosSale(entity.Id, clsPosSale, entity.StockNegative, posKitchenPrint, EnquiryFlag);
        }


        /// <summary>
        /// 自动生成编码
        /// </summary>
        /// <param name="parentId">父类别编码</param>
        /// <returns>编码</returns>
        public string ExecAutoRegionNo(string parentId)
        {
            // An empty parent yields "", so no code is generated for root categories. Otherwise
            // GetMaxId is given the parent code and the per-level length.
            if (!string.IsNullOrEmpty(parentId))
            {
                return EntityBiz<ItemClsBiz, PelmeRa.Model.BaseInfo.ItemCls>.Proxy.GetMaxId(parentId, LevelLength);
            }
            return "";
        }

        [System.Web.Http.HttpGet]
        public Models.ObjResult branchRegionPickNext(string parentId)
        {
            string id = ExecAutoRegionNo(parentId);

            // The generated code is returned in Msg with Status 1, even when it is "".
            return new Models.ObjResult { Msg = id, Status = 1 };
        }

        public int LevelLength
        {
            get
            {
                // The setting is loaded on first use and then cached for the life of this
                // controller instance. It is used by both OnValidate and OnNewEntity.
                if (_levelLength == 0)
                {
                    _levelLength = BaseUtil.VarToInt(EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Base_ItemCls_LevelLength").Value);
                }
                return _levelLength;
            }
        }

    }


    /// <summary>
    /// Node shape returned by GetFullTree. The lowercase children name is the key the tree data
    /// carries for nested nodes.
    /// </summary>
    public class ItemClsTemp
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string ParentId { get; set; }

        public List<ItemClsTemp> children { get; set; }
    }

}
