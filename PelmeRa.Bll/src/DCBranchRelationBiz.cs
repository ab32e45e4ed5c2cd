/*
 * Keeps the set of branches that belong to a DC branch and checks lists of items against that
 * relation. SaveDCBranchEntry replaces a DC branch's set by deleting and then re-adding entries.
 * The item checks compare Ids with trailing spaces trimmed and return "Name[Id]" entries joined by
 * commas, or an empty string when nothing matches.
 */
using System.Collections.Generic;
using System;
using PelmeRa.Dal;
using PelmeRa.Model;
using System.Data;
using PelmeRa.Dal.BaseInfo;
using System.Linq;
using ZalvoRa.Core;
using LanteTec.Bll;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 生成默认DC仓与机构之间的关系
    /// </summary>
    public class DCBranchRelationBiz : EntityBiz<DCBranchRelationBiz, DCBranchRelation>
    {
        public virtual System.Data.DataTable ListForTree3(string where)
        {
            return ConvertTableFromReader(this.Get<DCBranchRelationDao>().ListForTree3(where));
        }


        [Transaction]
        public virtual void SaveDCBranchEntry(DCBranchRelation model)
        {
            // Existing entries for the DC branch are deleted before BranchIds are added, so the
            // saved set replaces the old one instead of merging with it.
            this.Get<DCBranchRelationDao>().DeleteDCBranchEntry(model.DCBranchId);
            this.Get<DCBranchRelationDao>().AddDCBranchEntry(model.DCBranchId, model.BranchIds);

        }

        /// <summary>
        ///  获取指定 DCBranchId 对应的机构列表
        /// </summary>
        public virtual System.Data.DataTable GetBranchListByDCBranchId(string DCBranchId)
        {
            return this.Get<DCBranchRelationDao>().GetBranchListByDCBranchId(DCBranchId);
        }

        /// <summary>
        /// Uses the same reader-to-table conversion as BranchRegionBiz.ConvertTableFromReader:
        /// typed columns from the schema and one row per record, or a single RowsAffected row when
        /// the reader has no schema.
        /// </summary>
        public static DataTable ConvertTableFromReader(System.Data.IDataReader reader)
        {
            DataTable tbl = new DataTable();
            tbl.Columns.Clear();

            DataTable tblSchema = reader.GetSchemaTable();
            if (tblSchema != null)
            {
                //有列属性
                for (int i = 0; i < tblSchema.Rows.Count; i++)
                {
                    DataRow row = tblSchema.Rows[i];
                    string colName = (string)row["ColumnName"];
                    Type colType = (Type)row["DataType"];
                    System.Data.DataColumn col = new DataColumn(colName, colType);
                    tbl.Columns.Add(col);
                }

                //读取数据
                while (reader.Read())
                {
                    DataRow row = tbl.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[i] = reader.GetValue(i);
                    }

                    tbl.Rows.Add(row);
                }
            }
            else
            {
                //只有行结果
                DataColumn col = new DataColumn("RowsAffected");
                tbl.Columns.Add(col);
                DataRow row = tbl.NewRow();
                row[0] = reader.RecordsAffected;
                tbl.Rows.Add(row);
            }

            tbl.AcceptChanges();

            return tbl;
        }

        /// <summary>
        /// 检测指定的 DCBranchId 是否存在其中
        /// </summary>
        public virtual bool IsExistDCBranchId(string DCBranchId)
        {
            return this.Get<DCBranchRelationDao>().IsExistDCBranchId(DCBranchId);
        }

        /// <summary>
        /// 检测指定的DCBranchId和BranchId是否存在其中
        /// </summary>
        public virtual bool IsExistDCBranIdByBranchId(string DCBranhcId, string BranchId)
        {
            return this.Get<DCBranchRelationDao>().IsExistDCBranIdByBranchId(DCBranhcId, BranchId);
        }



        /// <summary>
        /// 检查是不是指定的机构的下属机构
        ///  BranhcId:下属机构
        ///  itemId：指定的机构
        /// </summary>
        public virtual bool IsExistDCBranIdItem(string BranhcId, string ItemId)
        {
            // Passes the branch Id and the item Id to the DAO's two-argument IsExistDCBranchId
            // overload.
            return this.Get<DCBranchRelationDao>().IsExistDCBranchId(BranhcId, ItemId);
        }

        
        /// <summary>
        /// 收货通知单商品中不存在指定业务性质商品
        /// </summary>
        public virtual string NotExistDCBranchItemByReceivingNote(string SheetId, string DCBranchId)
        {
            string returnvalue = "";
            System.Data.DataTable dt = this.Get<DCBranchRelationDao>().NotExistDCBranchItemByReceivingNote(SheetId, DCBranchId);

            // Each returned row is mapped to an Item. For items A with Id 001 and B with Id 002,
            // the result is "A[001],B[002]", with the trailing comma removed by TrimEnd.
            List<Item> iList = this.Session.ListFromTable<Item>(dt);
            if (iList.Count() > 0)
            {
                foreach (Item _item in iList)
                {
                    returnvalue += _item.Name + "["+_item.Id +"],";
                }

                returnvalue = returnvalue.TrimEnd(',');
            }


            return returnvalue ;

        }



        /// <summary>
        /// Returns the items of iList whose Id matches none of the items the DAO lists for the
        /// branch and DC branch; both filters default to empty strings.
        /// </summary>
        public virtual string RemoveDCBranIdItemList(List<Item> iList, string BranchId="", string DCBranchId="")
        {

            string returnvalue = "";
            List<Item> reItemList = this.Session.ListFromTable<Item>(this.Get<DCBranchRelationDao>().getAllDCBranIdItemList(BranchId, DCBranchId));


                   
            // Ids are compared after trimming trailing spaces, so "001  " matches "001". With
            // iList {001, 002} and a DAO list {001}, only 002 is reported.
            List<Item> exItemList = iList.Where(p=>(reItemList.All(t=>(p.Id.TrimEnd() != t.Id.TrimEnd())))).ToList();
  
            if (exItemList.Count() > 0)
            {
                foreach (Item _Item in exItemList)
                {
                    returnvalue += _Item.Name +"["+_Item.Id + "],";
                }
                returnvalue = returnvalue.TrimEnd(',');
            }

            return returnvalue;
 
        }

        /// <summary>
        /// Works the other way round: it reports items from the DAO's GetAllNotDCBranchIdItemList
        /// result whose Id also appears in iList, and it uses the DAO row's name and Id in the
        /// message.
        /// </summary>
        public virtual string ExistsDCBranchItemList(List<Item> iList ,string DCBranchId)
        {

            string returnvalue = "";

        System.Data.DataTable dt = this.Get<DCBranchRelationDao>().GetAllNotDCBranchIdItemList(DCBranchId);

        List<Item> returnItemList = this.Session.ListFromTable<Item>(dt);


        // Uses the same trimmed Id comparison as RemoveDCBranIdItemList; an empty iList gives an
        // empty string.
        List<Item> exItemList = returnItemList.Where(p => (iList.Exists(t => (p.Id.TrimEnd() == t.Id.TrimEnd())))).ToList();

        if (exItemList.Count() > 0)
        {
            foreach (Item _Item in exItemList)
            {
                returnvalue += _Item.Name + "[" + _Item.Id + "],";
            }
            returnvalue = returnvalue.TrimEnd(',');
        }

        return returnvalue;
 
        }

 
    }
}
