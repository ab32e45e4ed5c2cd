/*
 * Lists customer grades as flat tree nodes.
 */
using System.Data;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Sale
{
    public partial class CustomerGradePriceDao : BaseDao
    {
        public IDataReader ListForTree()
        {
            // Each node is named "[Id]Name" with trailing spaces trimmed from Id, and has an empty
            // ParentId and a NULL count, so every grade is a root without children.
            string sql = @" SELECT  CustomerGrade.Id ,
                                    '[' + RTRIM(CustomerGrade.Id) + ']' + CustomerGrade.Name Name,
                                    '' ParentId,
                                    null count
                            FROM    CustomerGrade
                            GROUP BY CustomerGrade.Id ,
                                     CustomerGrade.Name";
            return this.Context.GetRecordReader(sql);
        }
    }
}
