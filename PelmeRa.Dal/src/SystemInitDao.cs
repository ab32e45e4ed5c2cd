/*
 * Removes Branch rows whose Property equals '0 ', including the trailing space as written in the
 * query.
 */
using LanteTec.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
namespace PelmeRa.Dal
{
	public class SystemInitDao:BaseDao
	{
        //删除总店
        public void DeleteHeadquarters()
        {
            string sql = @"delete from Branch where Property = '0 ' ";
            Context.Execute(sql);
        }
	}
}
