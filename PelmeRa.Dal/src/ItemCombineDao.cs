/*
 * Runs existence lookups for an item across combination headers (ItemCombine), their entries
 * (ItemCombineEntry), BOMEntry and ItemShelfEntry. Each method returns either a reader whose rows
 * are the matches or a single scalar. Apart from the split list in IsExistsCombineItem, null
 * arguments are bound as ''.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace PelmeRa.Dal
{
    public class ItemCombineDao : BaseDao
    {
        public void Delete(string key)
        {
        }

        /// <summary>
        /// Looks for another combination (Id other than CombineId) that already uses ItemId as its
        /// parent. GetScalar yields the first row's ParentItemId, which is returned as a string
        /// through BaseUtil.VarToStr.
        /// </summary>
        public string IsExistParentId2(string ItemId, string CombineId)
        {
            string sql = @"select 
                           ParentItemId
                           from ItemCombine
                           where ParentItemId = @ItemId and Id <>@CombineId";
            SqlParameter[] paras = {
                new SqlParameter("@ItemId", (object)ItemId ?? ""),
                new SqlParameter("@CombineId", (object)CombineId ?? "")
            };
            return BaseUtil.VarToStr(BaseUtil.VarToStr( Context.GetScalar(sql, paras)));
        }

        /// <summary>
        /// 子件是否已经被使用？
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public IDataReader IsExistItemCombine(string parentId, string ItemId)
        {
            // Returns entries that use ItemId inside combinations with CombineSplitFlag '2', other
            // than the combination parentId. The WHERE condition on b drops entries without a
            // header.
            string Sql = @"select a.* from ItemCombineEntry a 
                        left join ItemCombine b on a.CombineId=b.id
                        where b.CombineSplitFlag='2' and b.id<>@ParentId and a.ItemId=@ItemId";
            SqlParameter[] paras = {
                new SqlParameter("@ParentId", (object)parentId ?? ""),
                new SqlParameter("@ItemId", (object)ItemId ?? "")
            };
            return Context.GetRecordReader(Sql, paras);
        }

        /// <summary>
        /// 商品是否已有拆组
        /// </summary>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public IDataReader IsExistCombineChildItem(string ItemId)
        {
            // Same lookup as above, restricted to combinations with CombineSplitFlag '1' and with
            // no combination excluded.
            string Sql = @"select a.* from ItemCombineEntry a 
                        left join ItemCombine b on a.CombineId=b.id
                        where b.CombineSplitFlag='1' and  a.ItemId=@ItemId";
            SqlParameter[] paras = {
                new SqlParameter("@ItemId", (object)ItemId ?? "")
            };
            return Context.GetRecordReader(Sql, paras);
        }
        /// <summary>
        /// 是否已被包赠使用
        /// </summary>
        /// <param name="ItemIds"></param>
        /// <param name="combineId"></param>
        /// <returns></returns>
        public IDataReader IsExistsCombineItem(string ItemIds, string combineId)
        {
            // ItemIds is split on the three-character separator quote-comma-quote. For example,
            // "A','B" gives A and B, bound as @ItemId0 and @ItemId1, and the IN list is built from
            // those names. A null input yields a single empty id.
            string[] ids = (ItemIds ?? "").Split(new string[] { "','" }, StringSplitOptions.None);
            List<string> names = new List<string>();
            List<SqlParameter> paras = new List<SqlParameter>();
            for (int i = 0; i < ids.Length; i++)
            {
                names.Add("@ItemId" + i);
                paras.Add(new SqlParameter("@ItemId" + i, ids[i]));
            }
            paras.Add(new SqlParameter("@CombineId", (object)combineId ?? ""));
            // DISTINCT lists each item once, even if several other combinations use it.
            string Sql = "select DISTINCT ItemId  from ItemCombineEntry where ItemId in (" + string.Join(",", names) + ") and CombineId <> @CombineId;";
            return Context.GetRecordReader(Sql, paras.ToArray());
        }
        /// <summary>
        /// 已经包捆赠开组使用
        /// </summary>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public IDataReader IsExistCombineChildItem01(string ItemId)
        {
            // Matches entries that use ItemId and also entries of a combination whose id is
            // ItemId, where the header flag is missing, '0' or '1'.
            string Sql = @"select a.* from ItemCombineEntry a 
                        left join ItemCombine b on a.CombineId=b.id
                        where (Isnull(b.CombineSplitFlag,'0')='0' or Isnull(b.CombineSplitFlag,'0')='1')  and (a.ItemId=@ItemId or a.CombineId=@ItemId);";
            SqlParameter[] paras = {
                new SqlParameter("@ItemId", (object)ItemId ?? "")
            };
            return Context.GetRecordReader(Sql, paras);
        }

        public IDataReader IsExistBOMEntry01(string ItemId, string flag)
        {
            string Sql = @" select *  from BOMEntry where ItemId=@ItemId ";
            // Only flag "1" narrows the result to rows with Flag='1'; any other value returns all
            // of the item's BOM entries.
            if (flag == "1")
            {
                Sql += " and Flag='1'";
            }
            SqlParameter[] paras = {
                new SqlParameter("@ItemId", (object)ItemId ?? "")
            };
            return Context.GetRecordReader(Sql, paras);
        }
        public IDataReader IsExistItemShelfEntry01(string ItemId)
        {
            string Sql = @" select *  from ItemShelfEntry where ItemId=@ItemId;";
            SqlParameter[] paras = {
                new SqlParameter("@ItemId", (object)ItemId ?? "")
            };
            return Context.GetRecordReader(Sql, paras);
        }
    }
}
