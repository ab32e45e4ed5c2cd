/*
 * Checks whether this machine's MAC address text matches any approved entry from SysMacAddrDao. An
 * entry matches when every ";"-separated part occurs as a substring of localMacAddrList. An empty
 * approved list returns false.
 */
using System;
using System.Collections.Generic;
using JalnoVo;
using MiraRen;
using Quanerel.Core;

namespace DorraVik
{
    public class SysMacAddrBLL
    {
        /// <summary>
        /// 获取本地mac地址是否存在
        /// </summary>
        /// <param name="localMacAddrList">本地mac地址</param>
        /// <returns></returns>
        public bool MacAddrExists(string localMacAddrList)
        {
            bool flag = false;
            SysMacAddrDao dao = new SysMacAddrDao();
            //获取审批的mac地址
            List<string> approvingMacAddrList = dao.GetApprovingMacAddrList();

            foreach (string approvingMacAddr in approvingMacAddrList)
            {
                flag = true;

                string[] sMacAddr = approvingMacAddr.Split(';');

                foreach (string macAddr in sMacAddr)
                {
                    // This is a substring test. For example, entry "AA;BB" matches local
                    // "AA,BB,CC", and an empty part, such as the one after a trailing ";", matches
                    // any text.
                    if (!localMacAddrList.Contains(macAddr))
                    {
                        flag = false;
                        break;
                    }
                }

                if (flag)
                {
                    break;
                }

            }

            return flag;
        }
    }
}
