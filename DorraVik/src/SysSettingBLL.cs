/*
 * Reads and writes system settings through SysSettingDao, and most methods create a new DAO and
 * return its result unchanged. GetStockNegative and GetStockNegativeByCls work out the
 * stock-negative alert mode by falling back from category to branch to the
 * System_Stock_NegativeAlert setting. The first loads each level on demand, while the second works
 * from values the caller has already fetched. GetSysSoftWareAuth turns the rows it reads into a
 * dictionary from id to text decrypted with StreamUtil.Decrypt.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalnoVo;
using MiraRen;
using Newtonsoft.Json;
using Quanerel.Core;
using StreamUtil = MiraRen.StreamUtil;

namespace DorraVik
{
    public class SysSettingBLL
    {
        public SysSetting Load(string id)
        {
            SysSettingDao dao = new SysSettingDao();
            return dao.Load(id);
        }

        /// <summary>
        /// The optional arguments default to an empty name and description, ModifiableFlag 1 and
        /// isCanUpload false, and all of them are forwarded unchanged.
        /// </summary>
        public void UpdateSysSetting(string Id, string value, string Name = "",string ModifiableFlag="1",string Description="",bool isCanUpload=false)
        {
            SysSettingDao sysSettingDao = new SysSettingDao();
            sysSettingDao.UpdateSysSetting(Id, value, Name, ModifiableFlag, Description, isCanUpload);
        }
        /// <summary>
        /// 设置 或 更新最后一次零售数据日期。
        /// </summary>
        /// <param name="date"></param>
        public void SetLastRetailDataTime(string date)
        {
            SysSettingDao sysSettingDao = new SysSettingDao();
            sysSettingDao.SetLastRetailDataTime(date);
        }

        public DataTable LoadPickUpType()
        {
            SysSettingDao sysSettingDao = new SysSettingDao();
            return sysSettingDao.LoadPickUpType();
        }

        /// <summary>
        /// 设置零售单的transflag标记
        /// </summary>
        public void SetTransFlag()
        {
            SysSettingDao sysSettingDao = new SysSettingDao();
            sysSettingDao.SetTransFlag();
        }

        /// <summary>
        /// 获取当前网点系统管理设置信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetSysSettingDt()
        {
            return new SysSettingDao().GetSysSettingDt();
        }

        /// <summary>
        /// 软件初始化
        /// </summary>
        /// <returns></returns>
        public bool ResetSqlDataInfo()
        {
            SysSettingDao dao = new SysSettingDao();
            return dao.ResetSqlDataInfo();
        }
        /// <summary>
        /// 软件初始化
        /// </summary>
        /// <returns></returns>
        public bool ResetSqlDataInfoPart()
        {
            SysSettingDao dao = new SysSettingDao();
            return dao.ResetSqlDataInfoPart();
        }

        /// <summary>
        /// 添加SysSetting表参数
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool AddSysSetting(SysSetting obj)
        {
            SysSettingDao dao = new SysSettingDao();
            return dao.AddSysSetting(obj);
        }

        /// <summary>
        /// 根据Id获取Value的值
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public string GetSysSettingById(string Id)
        {
            return new SysSettingDao().GetSysSettingById(Id);
        }

        /// <summary>
        /// 获取超出库存预警商品、类别和网点，迎近效期和超出效期的设置
        /// 1：极限预警
        /// 2：提前预警
        /// 3：商品类=按系统设置，网点=按系统设置
        /// 4：商品类=按系统设置，网店=按商品类，则取网点设置
        /// 8：只弹模式（必须功能2开启）
        /// 优先级：商品类>网点>系统
        /// </summary>
        /// <param name="ItemClsId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public string GetStockNegative(string ItemClsId,string BranchId)
        {
            // The category is checked first. Any non-empty flag other than 3 or 4 wins outright, 3
            // jumps straight to the system setting, and 4 or an empty flag falls through to the
            // branch check. Example: category flag 1 returns 1, and flag 3 returns the system
            // value even if the branch has its own flag.
            if (!string.IsNullOrEmpty(ItemClsId))
            {
                string stockNegativeFlag = new ItemClsBLL().Load(ItemClsId).StockNegative;
                if (!string.IsNullOrEmpty(stockNegativeFlag) && stockNegativeFlag != "3" && stockNegativeFlag != "4")
                    return stockNegativeFlag;
                else if (!string.IsNullOrEmpty(stockNegativeFlag) && stockNegativeFlag == "3")
                    return GetSysSettingById("System_Stock_NegativeAlert");
            }
            // The branch level is read from the branch's Other2 field. Any non-empty value other
            // than 3 is returned, while 3 or an empty value leaves the decision to the system
            // setting.
            if (!string.IsNullOrEmpty(BranchId))
            {
                string stockNegativeFlag = new BranchBLL().Load(BranchId).Other2;
                if (!string.IsNullOrEmpty(stockNegativeFlag) && stockNegativeFlag != "3")
                    return stockNegativeFlag;
            }
            // Reached when both ids are empty or when neither level gave a usable flag.
            return GetSysSettingById("System_Stock_NegativeAlert");
        }

        /// <summary>
        /// Keeps the same order of precedence as GetStockNegative but does no database reads. clsDt
        /// is a category table with id and StockNegative columns, and the caller supplies the
        /// branch and system values, so one preloaded table can serve many lookups.
        /// </summary>
        public string GetStockNegativeByCls(DataTable clsDt, string clsId, string branchStockNegative, string systemStockNegativeAlert)
        {
            if (clsDt != null && clsDt.Rows.Count > 0)
            {
                // clsId is placed inside a DataTable.Select filter string. When no row matches, or
                // the cell holds DBNull, the result is an empty string, which passes control on to
                // the branch value.
                string stockNegativeFlag = clsDt.Select(string.Format(" id = '{0}' ", clsId))?.FirstOrDefault()?["StockNegative"]?.ToString() ?? "";
                if (!string.IsNullOrEmpty(stockNegativeFlag) && stockNegativeFlag != "3" && stockNegativeFlag != "4")
                    return stockNegativeFlag;
                else if (!string.IsNullOrEmpty(stockNegativeFlag) && stockNegativeFlag == "3")
                    return systemStockNegativeAlert;
            }
            // A null or empty table comes straight here, so the branch value decides unless it is
            // empty or 3.
            if (!string.IsNullOrEmpty(branchStockNegative) && branchStockNegative != "3")
                return branchStockNegative;
            return systemStockNegativeAlert;
        }

        /// <summary>
        /// Each row adds one entry keyed by its trimmed Id. A duplicate Id makes Dictionary.Add
        /// throw, so the rows must have unique ids.
        /// </summary>
        public Dictionary<string, string> GetSysSoftWareAuth()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            SysSettingDao ssd = new SysSettingDao();
            DataTable dt = ssd.GetSysSoftWareAuth();
            foreach (DataRow dr in dt.Rows)
            {
                string id = BaseUtil.VarToStr(dr["Id"]).Trim();
                string value = BaseUtil.VarToStr(dr["Value"], "").Trim();
                string name = BaseUtil.VarToStr(dr["Name"]).Trim();
                string state = BaseUtil.VarToStr(dr["Description"]).Trim();
                // When Description is 1, the characters of Name are reversed before Name is used
                // as the decryption key, so cba becomes abc. Any other Description uses Name as it
                // was read.
                if (state.Equals("1"))//倒序的方式解密
                {
                    char[] _chars = name.ToCharArray();
                    name = new string(_chars.Reverse().ToArray());
                }
                // Decrypt gets the trimmed Value as its input and the possibly reversed Name as
                // its key, and the decrypted text is what callers receive.
                dict.Add(id, StreamUtil.Decrypt(value, name));
            }
            return dict;
        }

        public DataTable GetItemOrClsDisplay(string disPlayType, string regionType)
        {
            SysSettingDao dao = new SysSettingDao();
            return dao.GetItemOrClsDisplay(disPlayType, regionType);
        }
        public bool InsertItemOrClsDisplay(string disPlayType, string regionType, List<ItemDisplay> listDisplay)
        {
            SysSettingDao dao = new SysSettingDao();
            return dao.InsertItemOrClsDisplay(disPlayType, regionType, listDisplay);
        }

        public DataTable GetItemOrClsDisplayALL()
        {
            SysSettingDao dao = new SysSettingDao();
            return dao.GetItemOrClsDisplayALL();
        }
        public bool InsertItemOrClsDisplayALL(DataTable dtDisplay)
        {
            SysSettingDao dao = new SysSettingDao();
            return dao.InsertItemOrClsDisplayALL(dtDisplay);
        }

        public bool DeleteItemOrClsDisplay(string disPlayType, string regionType, List<string> listDelete, bool isDeleteAll = false)
        {
            SysSettingDao dao = new SysSettingDao();
            return dao.DeleteItemOrClsDisplay(disPlayType, regionType, listDelete, isDeleteAll);
        }
        public bool ClearItemOrClsDisplay(string disPlayType, string regionType)
        {
            SysSettingDao dao = new SysSettingDao();
            return dao.ClearItemOrClsDisplay(disPlayType, regionType);
        }
        public bool ClearAllItemOrClsDisplay()
        {
            SysSettingDao dao = new SysSettingDao();
            return dao.ClearAllItemOrClsDisplay();
        }

        /// <summary>
        /// 获取可以上传的参数
        /// </summary>
        /// <returns></returns>
        public DataTable GetUpLoadSysSetting()
        {
            SysSettingDao dao = new SysSettingDao();
            return dao.GetUpLoadSysSetting();
        }
        /// <summary>
        /// Hands the supplied settings table to the DAO as a whole, and the bool reports the DAO's
        /// outcome.
        /// </summary>
        public bool DownLoadSyssetting(DataTable downLoadInfo)
        {
            SysSettingDao dao = new SysSettingDao();
            return dao.DownLoadSyssetting(downLoadInfo);
        }
    }
    public class UpgradeBll
    {}
}
