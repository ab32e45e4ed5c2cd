/*
 * Reads and clears the member points settings kept in two tables, VipBaseIntegral and
 * VipMultipleIntegral. Base settings are split by IntegralRangeType. Code '0' rows are read with
 * class and branch names only. Code '1' rows are also joined to item classes, and code '2' rows to
 * item brands, both through the same IntegralRangeCode column. Multiplier settings are split by a
 * Type code, with one method per code or pair of codes. Each read sends fixed SQL with no
 * parameters through Context.GetRecordReader and returns the reader directly, and the methods
 * share no state.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Model;
using LanteTec.Dal;

namespace PelmeRa.Dal.Vip
{
    public class IntegralSettingListNewDao : BaseDao
    {
       

        /// <summary>
        /// 积分基础信息查询
        /// </summary>
        /// <returns></returns>
        public IDataReader GetAllVipIntegralBaseSetting()
        {
            // Because the catch rethrows, the return below is never reached with this initial
            // null; the method returns whatever GetRecordReader gives.
            IDataReader reader = null ;
            // Amounts are cast to FLOAT so readers see doubles. Ids pass through rtrim, so an id
            // stored as 'A01  ' comes back as 'A01'. The left joins keep a setting whose class or
            // branch id has no match, with a null name.
            string sql = @"SELECT a.FlowId, 
                                    CAST(a.ConsAmt AS FLOAT) as ConsAmt,
                                    CAST(a.IntegralScore AS FLOAT) as IntegralScore,
                                    b.Name AS 'VipClsName',
                                    c.Name AS 'BranchName',
                                    rtrim(a.VipClsId) VipClsId,
                                    rtrim(a.BranchId) BranchId
                            FROM dbo.VipBaseIntegral AS a 
                                 LEFT JOIN dbo.VipCls AS b ON a.VipClsId=b.Id
                                 LEFT JOIN dbo.Branch AS c ON a.BranchId=c.Id
                            WHERE a.IntegralRangeType='0'
                            ";
            try
            {
                reader = Context.GetRecordReader(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return reader;
        }

        /// <summary>
        /// 积分商品类型查询
        /// </summary>
        /// <returns></returns>
        public IDataReader GetAllVipIntegralItemClsSetting()
        {
            IDataReader reader = null;
            // This returns the same columns as the base query plus the item class. For these type
            // '1' rows, IntegralRangeCode holds the class id. The derived table joins each class
            // to its parent but selects only the child's Id and Name.
            string sql = @"SELECT    a.FlowId, 
                                        CAST(a.ConsAmt AS FLOAT) as ConsAmt,
                                        CAST(a.IntegralScore  AS FLOAT) as IntegralScore,
                                        b.Name AS VipClsName,
                                        c.Name AS BranchName,
                                        rtrim(a.VipClsId) VipClsId,
                                        rtrim(a.BranchId) BranchId,
                                        e.Id AS ItemClsId,
                                        e.Name AS ItemClsName
                                FROM dbo.VipBaseIntegral AS a 
                                    LEFT JOIN dbo.VipCls AS b ON a.VipClsId=b.Id
                                    LEFT JOIN dbo.Branch AS c ON a.BranchId=c.Id
                                    LEFT JOIN 
                                        (
                                            select a.Id as Id,a.Name as Name
                                            from ItemCls a left outer join ItemCls p on p.id = a.ParentId 
                                        )
                                        AS e ON e.Id=a.IntegralRangeCode 
                               WHERE a.IntegralRangeType='1'
                            ";
            try
            {
                reader = Context.GetRecordReader(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return reader;
        }

        /// <summary>
        /// 积分品牌查询
        /// </summary>
        /// <returns></returns>
        public IDataReader GetAllVipIntegralItemBrandSetting()
        {
            IDataReader reader = null;
            // For type '2' rows, IntegralRangeCode is read as a brand id and trimmed like the
            // other ids. A code with no brand row still returns the setting, with a null BrandId
            // and BrandName.
            string sql = @"SELECT a.FlowId, 
                                    CAST(a.ConsAmt AS FLOAT) as ConsAmt,
                                    CAST(a.IntegralScore AS FLOAT) as IntegralScore,
                                    b.Name AS 'VipClsName',
                                    c.Name AS BranchName,
                                    rtrim(a.VipClsId) as VipClsId,
                                    rtrim(a.BranchId) as BranchId,
                                    rtrim(e.Id) AS BrandId,
                                   e.Name AS BrandName
                            FROM dbo.VipBaseIntegral AS a 
                                LEFT JOIN dbo.VipCls AS b ON a.VipClsId=b.Id
                                LEFT JOIN dbo.Branch AS c ON a.BranchId=c.Id
                                LEFT JOIN dbo.ItemBrand AS e ON e.Id=a.IntegralRangeCode 
                            WHERE a.IntegralRangeType='2'
                            ";
            try
            {
                reader = Context.GetRecordReader(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return reader;
        }


        /// <summary>
        /// 删除所有会员积分基础设置
        /// </summary>
        public void DeleteVipBaseIntegral()
        {
            // There is no WHERE clause, so one call removes the settings of every range type and
            // branch that the three queries above read.
            string sql = @"DELETE FROM dbo.VipBaseIntegral";
            try
            {
                Context.Execute(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        

        /// <summary>
        /// 查询周积分设置
        /// </summary>
        /// <returns></returns>
        public IDataReader GetAllVipNames()
        {
            // Each character of WeekdayStr becomes its own bit column: for '1100001', WeekdayStr1,
            // WeekdayStr2 and WeekdayStr7 are 1 and the rest are 0. Only Type 'DA' rows are read,
            // and unlike the other Type queries this one also returns the date range and the
            // member class.
            string sql = @"select VipMultipleIntegral.FlowId,BeginDate,EndDate,
                convert(bit,SUBSTRING(WeekdayStr,1,1))  as WeekdayStr1,
                convert(bit,SUBSTRING(WeekdayStr,2,1))  as WeekdayStr2,
                convert(bit,SUBSTRING(WeekdayStr,3,1))  as WeekdayStr3,
                convert(bit,SUBSTRING(WeekdayStr,4,1))  as WeekdayStr4,
                convert(bit,SUBSTRING(WeekdayStr,5,1))  as WeekdayStr5,
                convert(bit,SUBSTRING(WeekdayStr,6,1))  as WeekdayStr6,
                convert(bit,SUBSTRING(WeekdayStr,7,1))  as WeekdayStr7,
               rtrim(VipMultipleIntegral.BranchId) BranchId,
                rtrim(b.Name) AS BranchName ,
                rtrim(VipMultipleIntegral.VipClsId) VipClsId,
                c.Name AS 'VipClsName',
                CAST(IntegralMulti AS FLOAT) as IntegralMulti from VipMultipleIntegral
                Left Join dbo.Branch AS b ON VipMultipleIntegral.BranchId =b.Id
                Left Join dbo.VipCls AS c ON VipMultipleIntegral.VipClsId =c.Id 
                WHERE Type='DA'";
            return Context.GetRecordReader(sql);
        }

        public IDataReader GetDatetime()
        {
            // Type 'DB' rows carry a begin time, an end time and a multiplier per branch, with no
            // member class column.
            string sql = @"select FlowId,BeginTime,EndTime,
                           CAST(IntegralMulti AS FLOAT) as IntegralMulti,
                            rtrim(VipMultipleIntegral.BranchId) BranchId,
                           b.Name AS BranchName
                           from VipMultipleIntegral Left Join dbo.Branch AS b ON VipMultipleIntegral.BranchId =b.Id
                           where Type='DB'";
            return Context.GetRecordReader(sql);
        }

        public IDataReader Getweek()
        {
            // Type 'DC' rows use the same seven weekday bits as GetAllVipNames but are keyed by
            // branch only.
            string sql = @"select FlowId, 
                 convert(bit,SUBSTRING(WeekdayStr,1,1))  as WeekdayStr1,
                convert(bit,SUBSTRING(WeekdayStr,2,1))  as WeekdayStr2,
                convert(bit,SUBSTRING(WeekdayStr,3,1))  as WeekdayStr3,
                convert(bit,SUBSTRING(WeekdayStr,4,1))  as WeekdayStr4,
                convert(bit,SUBSTRING(WeekdayStr,5,1))  as WeekdayStr5,
                convert(bit,SUBSTRING(WeekdayStr,6,1))  as WeekdayStr6,
                convert(bit,SUBSTRING(WeekdayStr,7,1))  as WeekdayStr7,
                 rtrim(VipMultipleIntegral.BranchId) BranchId,
                b.Name AS BranchName,
                CAST(IntegralMulti AS FLOAT) as IntegralMulti from VipMultipleIntegral Left Join dbo.Branch AS b ON VipMultipleIntegral.BranchId =b.Id
                where Type='DC'";
            return Context.GetRecordReader(sql);
        }

        public IDataReader Getmonth()
        {
            // Type 'DD' rows are read with their Monthday value as stored, plus branch and
            // multiplier.
            string sql = @"select FlowId,Monthday,
                rtrim(VipMultipleIntegral.BranchId) BranchId,
                b.Name AS BranchName,
                CAST(IntegralMulti AS FLOAT) as IntegralMulti from VipMultipleIntegral 
                Left Join dbo.Branch AS b ON VipMultipleIntegral.BranchId =b.Id
                where Type='DD'";
            return Context.GetRecordReader(sql);
        }

        public IDataReader GetAllBirthday()
        {
            // This gives one row per branch that has any 'DF' or 'DG' row, with the two
            // multipliers side by side. A branch with only a 'DF' row of 2 gets DF 2 and DG null.
            // Each column takes TOP 1 with no ORDER BY, so only one value per type is shown.
            string sql = @"SELECT rtrim(a.BranchId) as  BranchId,
                                   rtrim(b.Name) AS BranchName ,
                                  (SELECT TOP 1 CAST(IntegralMulti AS FLOAT) FROM dbo.VipMultipleIntegral WHERE BranchId=a.BranchId AND Type='DF') AS DF,
                                  (SELECT TOP 1 CAST(IntegralMulti AS FLOAT) FROM dbo.VipMultipleIntegral WHERE BranchId=a.BranchId AND Type='DG') AS DG
                            FROM
                            (
	                            SELECT DISTINCT BranchId
	                            FROM dbo.VipMultipleIntegral 
	                            WHERE Type IN ('DF','DG')
                            ) AS a
                            LEFT JOIN dbo.Branch AS b ON a.BranchId =b.Id";

            
            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// VipBaseIntegral表查询
        /// </summary>
        /// <returns></returns>
        public IDataReader SelectVipBaseIntegral()
        {
            // This reads every column of every row, with no trim, cast or join, unlike the
            // filtered queries above.
            string sql = "select * from VipBaseIntegral ";
            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// VipMultipleIntegral表查询
        /// </summary>
        /// <returns></returns>
        public IDataReader SelectVipMultipleIntegral()
        {
            // This works like SelectVipBaseIntegral but for the multiplier table, across all Type
            // codes.
            string sql = "select  * from VipMultipleIntegral ";
            return Context.GetRecordReader(sql);
        }
    }
}
