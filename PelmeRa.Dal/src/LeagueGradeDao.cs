/*
 * Lists league grades for a tree, with each Name prefixed by its trimmed Id in brackets: Id "01  "
 * and Name "Gold" give "[01]Gold".
 */
using System.Linq;
using LanteTec.Dal;
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    public class LeagueGradeDao:BaseDao
    {
        public IDataReader ListForTree()
        {
            string sql = "select Id,'['+rtrim(Id)+']'+Name as Name,Discount from LeagueGrade";
            return Context.GetRecordReader(sql);
        }
    }
}
