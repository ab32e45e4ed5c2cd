/*
 * Shared helpers for looking up display names by id, reading filtered tables, and listing local
 * network adapter addresses. GetPickNamesByIds3 quotes an array of ids and passes the list to
 * GetPickNamesByIds. GetPickNamesByIds fetches the rows through GetPickNamesByIds2 and joins the
 * chosen column with semicolons. The table reads go through CommonDao, and their results are
 * converted with DbUtil.ConvertTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using PelmeRa.Dal;
using PelmeRa.Model;
using LanteTec.Dal;
using LanteTec.Bll;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
	//公用业务处理
	public class CommonBiz : DataBiz<CommonBiz>
	{
		public virtual string GetPickNamesByIds(string tableName,string fieldName,string ids)
		{
            string strReturn = string.Empty;
            // Leading and trailing commas are stripped first, so ",A,B," reaches the query as
            // "A,B".
            DataTable dt = this.GetPickNamesByIds2(tableName ,fieldName ,ids.Trim(new char[]{','}));

            if (dt != null)
            {
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    strReturn = strReturn + dt.Rows[j][fieldName] ;
                    strReturn = strReturn + ";";
                }
                if (!String.IsNullOrEmpty(strReturn))
                {
                    // Drops the trailing semicolon, so rows "Tea" and "Rice" give "Tea;Rice"; no
                    // rows or a null table give an empty string.
                    strReturn = strReturn.Substring(0, strReturn.Length - 1);
                }
            }
            return strReturn;
		}
		
		public virtual string GetPickNamesByIds3(string tableName, string fieldName, string[] ids)
        {
            string strReturn = string.Empty;
            for (int i = 0; i < ids.Length; i++)
            {
                // Each id is wrapped in single quotes and any embedded quotes are doubled, so ids
                // A and B'C build 'A','B''C' once the trailing comma is cut below.
                strReturn = strReturn + "'" + (ids[i] ?? string.Empty).Replace("'", "''") + "',";
            }
            if (!String.IsNullOrEmpty(strReturn))
            {
                strReturn = strReturn.Substring(0, strReturn.Length - 1);
            }
            else
            {
                // An empty id array returns an empty string without running a query.
                return "";
            }

            return GetPickNamesByIds(tableName, fieldName, strReturn);
        }
		
		public virtual DataTable GetPickNamesByIds2(string tableName,string fieldName,string ids)
		{
			return DbUtil.ConvertTable(this.Get<CommonDao>().GetPickNamesByIds(tableName,fieldName,ids));
		}
		
		public virtual DataTable GetDataTable(string tableName,string SqlFilter)
		{
			return DbUtil.ConvertTable(this.Get<CommonDao>().GetDataTable(tableName,SqlFilter));
		}
		
		/// <summary>
		/// 获取网卡物理地址
		/// </summary>
		/// <returns></returns>
		public virtual List<string> GetMacAddressList()
        {
            List<string> macAddressList = new List<string>();
            var nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            foreach (var ni in nics)
            {
                string addr = ni.GetPhysicalAddress().ToString();
                // PhysicalAddress.ToString yields bare hex digits, so only 6-byte addresses of 12
                // characters are kept; adapters with empty or other-length addresses are skipped.
                if (addr.Length == 12)
                {
                    
                    string a1 = addr.Substring(0, 2);
                    string a2 = addr.Substring(2, 2);
                    string a3 = addr.Substring(4, 2);
                    string a4 = addr.Substring(6, 2);
                    string a5 = addr.Substring(8, 2);
                    string a6 = addr.Substring(10, 2);
                    // Formats AABBCCDDEEFF as AA-BB-CC-DD-EE-FF.
                    macAddressList.Add(a1 + "-" + a2 + "-" + a3 + "-" + a4 + "-" + a5 + "-" + a6);
                }
            }
            if (macAddressList != null)
            {
                // The list is returned in descending string order.
                macAddressList = macAddressList.OrderByDescending(a => a).ToList();
            }
            return macAddressList;
        }

		public virtual int UpdateMacAddrLoginDate(string macAddr)
		{
			return this.Get<CommonDao>().UpdateMacAddrLoginDate(macAddr);
		}
	}
}
