/*
 * Offers finance subjects for picking, as a plain list through the PickController base and as a
 * tree. GetTreeData loads every subject once, and BuildNode then recursively attaches each subject
 * under the node whose Id equals its SubParentID.
 */
using System;
using System.Linq;
using System.Web.Http;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Model.Account;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Classes;
using System.Collections.Generic;


namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// 财务科目选择
    /// </summary>
    public class FinanceSubjectPickController : PickController<SubjectFinance>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {
            return " 1 = 1 ";
        }

        [HttpGet]
        public List<IViewTreeNode> GetTreeData()
        {
            List<SubjectFinance> list = EntityBiz<SubjectFinanceBiz, SubjectFinance>.Proxy.ListAll();

            // The root's empty Id collects subjects whose SubParentID is an empty string, and a
            // subject whose parent matches no node never appears.
            var node = new IViewTreeNode { Id = "", children = new List<IViewTreeNode>() };
            node = BuildNode(node, list);
            return node.children;
        }

        public IViewTreeNode BuildNode(IViewTreeNode node, List<SubjectFinance> source)
        {
            var subjects = source.Where(i => i.SubParentID == node.Id);

            foreach (var item in subjects)
            {
                IViewTreeNode subnode = new IViewTreeNode();
                subnode.Id = item.Id;
                subnode.Name = item.SubName;
                subnode.children = new List<IViewTreeNode>();

                // A child's path extends its parent's comma-terminated path, so a root child 1
                // gets "1," and its child 5 gets "1,5,".
                subnode.IdPath = subnode.IdPath + node.IdPath + subnode.Id + ",";
                subnode.NamePath = subnode.NamePath + node.NamePath + subnode.Name + ",";

                subnode = BuildNode(subnode, source);

                // Trimming waits until the subtree is built because the children extend the
                // untrimmed path, so "1,5," ends as "1,5".
                subnode.IdPath = subnode.IdPath.Trim(',');
                subnode.NamePath = subnode.NamePath.Trim(',');

                node.children.Add(subnode);
            }

            return node;
        }
    }




}
