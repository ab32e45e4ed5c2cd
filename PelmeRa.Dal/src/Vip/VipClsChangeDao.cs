/*
 * Maintains member card-class data: it applies an approved class-change sheet to Vip rows and
 * replaces per-class discount and rebate rates. InsertEntryData and InsertPaidVipRebateSet share
 * one pattern. Each starts a batch with a delete of the class's existing rows, appends one insert
 * per 'id=value' piece of a '|'-separated string, and runs the batch with a single Execute. The
 * matching Get methods read those rows back, joining names from ItemCls or ItemBrand depending on
 * DiscountType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LanteTec.Dal;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Vip
{
    public class VipClsChangeDao : BaseDao
    {

         /// <summary>
        /// 查询是否审核的标记
        /// </summary>
        /// <returns></returns>
        public int IsApprove(string id)
        {
            // GetScalar reads the first entry row's Approveflag. When the value is empty or not a
            // number, TryParse leaves flag at 0, so a sheet with no entries also returns 0.
            string sql = "select Approveflag from VipClsChangeEntry where SheetId =@SheetId";
            int flag;
            int.TryParse(BaseUtil.VarToStr(Context.GetScalar(sql, new SqlParameter("@SheetId", id ?? ""))), out flag);
            return flag;
        }

        /// <summary>
        /// 更新会员的权限卡
        /// </summary>
        /// <returns></returns>
        public int UpdateVipCls(string id)
        {
            string sql = "select Approveflag from VipClsChange where Id = @Id";
            // The update runs only when the VipClsChange header with this Id has Approveflag '1'.
            // Otherwise 0 is returned and no member changes.
            if (BaseUtil.VarToStr(Context.GetScalar(sql, new SqlParameter("@Id", id ?? ""))) == "1")
            {
                // A member moves to NewVipClsId only if its current VipClsId still equals the
                // entry's OldVipClsId; members already moved elsewhere are skipped. Returns the
                // number of Vip rows updated.
                sql = @"UPDATE a set  a.VipClsId = b.NewVipClsId  
                        from Vip a inner join VipClsChangeEntry b on a.Id = b.VipId and a.VipClsId = b.OldVipClsId 
                        where b.sheetId = @SheetId";
                return Context.Execute(sql, new SqlParameter("@SheetId", id ?? ""));
            }
            return 0;
        }

        /// <summary>
        /// 卡折扣设置明细表的插入
        /// </summary>
        /// <returns></returns>
        public int InsertEntryData(string VipClsId, string EntryData)
        {
            // The batch first deletes all discount rows of the class, so it replaces the whole
            // set. EntryData with no valid pairs leaves the class with no discounts.
            string sql = "delete from VipClsDiscount where VipClsId = @VipClsId;";
            List<SqlParameter> parameters = new List<SqlParameter>();
            // VipClsId and EntryData must not be null, because Trim and Split are called on them
            // directly.
            parameters.Add(new SqlParameter("@VipClsId", VipClsId.Trim()));

            string[] str = EntryData.Split('|');

            for (int i = 0; i < str.Count(); i++)
            {
                string tempStr = str[i];

                // EntryData looks like C01=0.9|C02=0.85, which gives two inserts. A piece is used
                // only if '=' comes after at least one character, so empty pieces and pieces
                // starting with '=' are skipped. The value is everything after the first '='.
                if (tempStr.IndexOf("=") > 0)
                {
                    string tempSheetId = tempStr.Substring(0, tempStr.IndexOf("="));
                    string tempDiscount = tempStr.Substring(tempStr.IndexOf("=") + 1);

                    // Suffixes use the piece index i, so skipped pieces leave gaps such as
                    // @ClsOrBrandId0 then @ClsOrBrandId2, which is harmless for binding.
                    sql = sql + @"insert into VipClsDiscount([VipClsId],[ClsOrBrandId],[Discount]) 
                                VALUES (@VipClsId,@ClsOrBrandId" + i + ",@Discount" + i + ")";
                    parameters.Add(new SqlParameter("@ClsOrBrandId" + i, tempSheetId));
                    parameters.Add(new SqlParameter("@Discount" + i, tempDiscount));
                }
            }

            return Context.Execute(sql, parameters.ToArray());


        }

        /// <summary>
        /// 获取卡折扣设置明细
        /// </summary>
        /// <param name="VipClsId"></param>
        /// <returns></returns>
        public IDataReader GetEntryDataByVipClsId(string VipClsId, string DiscountType)
        {
            IDataReader reader=null;
            try
            {
                // DiscountType '0' joins ItemCls, and any other value, including null, joins
                // ItemBrand. The cast to numeric(5,2) rounds to two decimals and fails for values
                // of 1000 or more.
                string sql = @"SELECT  A.VipClsId 
                                                        ,A.ClsOrBrandId as id
		                                                ,B.Name as name
		                                                ,Cast(A.Discount as numeric(5,2)) as DiscountNum
                                                        FROM VipClsDiscount A "+(DiscountType=="0"?" LEFT JOIN ItemCls B ON A.ClsOrBrandId=B.Id ":" LEFT JOIN ItemBrand B ON A.ClsOrBrandId=B.Id ")+"WHERE A.VipClsId=@VipClsId";

                reader = Context.GetRecordReader(sql, new SqlParameter("@VipClsId", VipClsId ?? ""));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return reader;
        }

        /// <summary>
        /// 付费卡返利率
        /// </summary>
        /// <returns></returns>
        public int InsertPaidVipRebateSet(string VipClsId, string EntryData)
        {
            // Same replace-all pattern as InsertEntryData, writing Rate values to PaidVipRebateSet
            // for the class.
            string sql = "delete from PaidVipRebateSet where VipClsId = @VipClsId;";
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@VipClsId", VipClsId.Trim()));

            string[] str = EntryData.Split('|');

            for (int i = 0; i < str.Count(); i++)
            {
                string tempStr = str[i];

                if (tempStr.IndexOf("=") > 0)
                {
                    string tempSheetId = tempStr.Substring(0, tempStr.IndexOf("="));
                    string tempDiscount = tempStr.Substring(tempStr.IndexOf("=") + 1);

                    sql = sql + @"insert into PaidVipRebateSet([VipClsId],[ClsOrBrandId],[Rate]) 
                                VALUES (@VipClsId,@ClsOrBrandId" + i + ",@Rate" + i + ")";
                    parameters.Add(new SqlParameter("@ClsOrBrandId" + i, tempSheetId));
                    parameters.Add(new SqlParameter("@Rate" + i, tempDiscount));
                }
            }

            return Context.Execute(sql, parameters.ToArray());


        }
        /// <summary>
        /// 根据卡种获取返利率
        /// </summary>
        /// <param name="VipClsId"></param>
        /// <returns></returns>
        public IDataReader GetPaidVipRebateByVipClsId(string VipClsId, string DiscountType)
        {
            IDataReader reader = null;
            try
            {
                // Same join choice as GetEntryDataByVipClsId. Rate is returned as numeric(12,2)
                // under the column name DiscountNum, like the discount reader.
                string sql = @"SELECT  A.VipClsId 
                                                        ,A.ClsOrBrandId as id
		                                                ,B.Name as name
		                                                ,Cast(A.Rate as numeric(12,2)) as DiscountNum
                                                        FROM PaidVipRebateSet A " + (DiscountType == "0" ? " LEFT JOIN ItemCls B ON A.ClsOrBrandId=B.Id " : " LEFT JOIN ItemBrand B ON A.ClsOrBrandId=B.Id ") + "WHERE A.VipClsId=@VipClsId";

                reader = Context.GetRecordReader(sql, new SqlParameter("@VipClsId", VipClsId ?? ""));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return reader;
        }
    }
}
