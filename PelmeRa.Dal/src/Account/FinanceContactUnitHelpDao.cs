/*
 * Lists customers, suppliers, branches and VIP members that have no AccountProject row for their
 * type code, one page at a time. A single SQL text is built. Each source table contributes rows
 * whose Id is prefixed with its two-digit type code and whose TypeName comes from
 * AccountProjectType. selectType can narrow the text to one table. The result is wrapped in a
 * row_number window, filtered to the page's row range and returned as a reader.
 */
using System.Linq;

namespace PelmeRa.Dal.Account
{
    /// <summary>
    /// 财务往来单位辅助表
    /// </summary>
   public class FinanceContactUnitHelpDao: LanteTec.Dal.BaseDao
    {
       /// <summary>
       /// 4个表union all未添加财务往来单位表的数据
       /// </summary>
       /// <param name="pager">分页</param>
       /// <param name="selectType">往来单位类型</param>
       /// <returns>未添加财务往来单位表数据</returns>
       public System.Data.IDataReader NotAddFinanceContactUnitData(ZalvoRa.Core.IPagerInfo pager,string selectType)
       {
           // x is the one-based page number and y the page size; the +1 treats the pager's active
           // index as zero-based.
           int x;
           int y;
           if (pager != null)
           {
               x = pager.GetActiveIndex() + 1;
               y = pager.GetPageSize();
           }
           else
           {
               x = 0;
               y = 0;
           }

           // m and n are the first and last RowId of the page, both inclusive: active index 2 with
           // size 20 gives x=3, m=41 and n=60. With a null pager, x and y are both 0, so m=1 and
           // n=0, and the between filter returns no rows.
           int m = ((x - 1) * y) + 1;
           int n = ((x - 1) * y) + y;

           //4个表union
           string furtherSql = @"select '01_'+a.Id as Id,a.Name as Name , h.ProTypeName  as TypeName from dbo.Customer as a
                                left join dbo.AccountProjectType as h on ProTypeId='01' 
                                where a.Id not in(select AccountProId from AccountProject where AccountProType='01' ) union
                              select '02_'+b.Id as Id,b.Name as Name,h.ProTypeName as TypeName from dbo.Supplier as b 
                                left join dbo.AccountProjectType as h on ProTypeId='02' 
                                where b.Id not in(select AccountProId from AccountProject where AccountProType='02' ) union
                              select '03_'+c.Id as Id,c.Name as Name,h.ProTypeName as TypeName from dbo.Branch as c 
                                left join dbo.AccountProjectType as h on ProTypeId='03'
                                where c.Id not in(select AccountProId from AccountProject where AccountProType='03' )union
                              select '04_'+c.Id as Id,c.Name as Name,h.ProTypeName as TypeName from dbo.Vip as c 
                                left join dbo.AccountProjectType as h on ProTypeId='04'
                                where c.Id not in(select AccountProId from AccountProject where AccountProType='04' )";

           // The default is the union of all four types, and union drops duplicate rows. A
           // selectType of 01, 02, 03 or 04 replaces it with that single branch; any other value,
           // null included, keeps all four.
           if (selectType == "01")
           {
               furtherSql = @"select '01_'+a.Id as Id,a.Name as Name , h.ProTypeName  as TypeName from dbo.Customer as a
                                left join dbo.AccountProjectType as h on ProTypeId='01' 
                                where a.Id not in(select AccountProId from AccountProject where AccountProType='01' )";
           }
           if (selectType == "02")
           {
               furtherSql = @"select '02_'+b.Id as Id,b.Name as Name,h.ProTypeName as TypeName from dbo.Supplier as b 
                                left join dbo.AccountProjectType as h on ProTypeId='02' 
                                where b.Id not in(select AccountProId from AccountProject where AccountProType='02' )";
           }
           if (selectType == "03")
           {
               furtherSql = @"select '03_'+c.Id as Id,c.Name as Name,h.ProTypeName as TypeName from dbo.Branch as c 
                                left join dbo.AccountProjectType as h on ProTypeId='03'
                                where c.Id not in(select AccountProId from AccountProject where AccountProType='03' )";
           }
           if (selectType == "04")
           {
               furtherSql = @"select '04_'+c.Id as Id,c.Name as Name,h.ProTypeName as TypeName from dbo.Vip as c 
                                left join dbo.AccountProjectType as h on ProTypeId='04'
                                where c.Id not in(select AccountProId from AccountProject where AccountProType='04' )";
           }

           // row_number is ordered by the prefixed Id, so numbering groups rows by type code
           // first. Only the integers m and n are joined into the text here.
           string SqlString = @"select  * from ( select row_number() over ( order by t.id ) as RowId ,*
                                    from (" + furtherSql + ") as t)as y where y.RowId between " + m + " and " + n + "";

           return this.Context.GetRecordReader(SqlString);
       }
    }
}
