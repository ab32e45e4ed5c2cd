/*
 * Wraps system-setting storage for the business layer. Each method gets a SysSettingDao through
 * base.Get and hands its work on, so the class keeps no state of its own. Two loaders turn a
 * setting key into a SysSetting model, and both fall back to a blank setting carrying the key when
 * the read throws. SaveSet, and ClearData when it succeeds, call InValidateCache afterwards. The
 * count, path and size queries simply relay the DAO result, cast to int where needed.
 */
namespace PelmeRa.Bll
{
    using LanteTec.Dal;
    using ZalvoRa.Core;
    using PelmeRa.Dal;
    using System;
    using System.Data;

    public class SysSettingBiz : EntityBiz<SysSettingBiz, PelmeRa.Model.SysSetting>
    {
        public static void InValidateCache()
        {
        }

        /// <summary>
        /// Reads the setting row for Id through a data reader, maps it with Session.ListFrom and
        /// returns the first mapped item.
        /// </summary>
        public virtual PelmeRa.Model.SysSetting LoadByKey(string Id, string BranchId = "")
        {
            PelmeRa.Model.SysSetting setting = new PelmeRa.Model.SysSetting();
            try
            {
                IDataReader reader = base.Get<SysSettingDao>().LoadByKeyD(Id);
                // When the key matches no row, indexing the empty result throws. The catch below
                // turns that, like any DAO failure, into a new setting with the requested Id and
                // an empty Value.
                setting = Session.ListFrom<PelmeRa.Model.SysSetting>(reader)[0];
                return setting;
            }
            catch
            {
                setting = new PelmeRa.Model.SysSetting();
                setting.Id = Id;
                setting.Value = "";
                return setting;
            }
        }

        /// <summary>
        /// Reads Id into a DataTable and copies the Id, Name and Value columns by hand instead of
        /// going through Session mapping.
        /// </summary>
        public virtual PelmeRa.Model.SysSetting LoadByKeyS(string Id)
        {
            PelmeRa.Model.SysSetting setting = new PelmeRa.Model.SysSetting();
            try
            {
                DataTable table = base.Get<SysSettingDao>().LoadByKeyS(Id);
                // Only an exact single row is copied. With no table, zero rows or several rows,
                // the fresh setting is returned untouched and its Id is not set. The catch path,
                // by contrast, fills Id and an empty Value.
                if ((table != null) && (table.Rows.Count == 1))
                {
                    DataRow row = table.Rows[0];
                    setting.Id = row["Id"].ToString();
                    setting.Name = row["Name"].ToString();
                    setting.Value = row["Value"].ToString();
                }
                return setting;
            }
            catch
            {
                setting = new PelmeRa.Model.SysSetting();
                setting.Id = Id;
                setting.Value = "";
                return setting;
            }
        }

        /// <summary>
        /// Passes Id, Name, Value, Description and FuncId to the DAO, then calls InValidateCache
        /// once the write returns. If the DAO throws, the cache call is skipped.
        /// </summary>
        public virtual void SaveSet(PelmeRa.Model.SysSetting ss)
        {
            base.Get<SysSettingDao>().SaveSetD(ss.Id, ss.Name, ss.Value, ss.Description, ss.FuncId);
            InValidateCache();
        }

        /// <summary>
        /// Writes the same fields as SaveSet except FuncId, and calls InValidateCache at no point
        /// afterwards.
        /// </summary>
        public virtual void SavePosTrans(PelmeRa.Model.SysSetting ss)
        {
            base.Get<SysSettingDao>().SavePosTrans(ss.Id, ss.Name, ss.Value, ss.Description);
        }

        /// <summary>
        /// Hands the given SQL text to the DAO as it is.
        /// </summary>
        public virtual void SaveCashApp(string sql)
        {
            base.Get<SysSettingDao>().SaveCashApp(sql);
        }

        /// <summary>
        /// Runs the ClearData stored procedure. IsAll and each cb* flag pass through unchanged as
        /// strings, with the cb* flags landing on the Left* properties, together with the operator
        /// and the operator's branch.
        /// </summary>
        public virtual void ClearData(string IsAll, string cbIntegral, string cbSaving, string cbStock, string cbSysSn, string cbPromotion, string cbPlan, string cbRegularDinner, string operId, string operBranchId)
        {
            ClearData sp = new ClearData {
                IsAll = IsAll,
                LeftIntegral = cbIntegral,
                LeftSaving = cbSaving,
                LeftStock = cbStock,
                OperId = operId,
                OperBranchId = operBranchId,
                LeftSysSn = cbSysSn,
                LeftPromotion = cbPromotion,
                LeftPlan = cbPlan,
                LeftRegularDinner = cbRegularDinner
            };
            Session.ExecProc(sp);
            string errtext = sp.Errtext;
            // Errtext equal to "1" signals success: the method returns normally and calls
            // InValidateCache. Any other text, null included, is thrown as an Exception whose
            // message is that text run through VarToStr, and the cache call is skipped.
            if (errtext != "1")
            {
                throw new Exception(BaseUtil.VarToStr(errtext));
            }
            InValidateCache();
        }

        public virtual int IsnotBranchRegion()
        {
            return (int) base.Get<SysSettingDao>().IsnotBranchRegion();
        }

        public virtual int IsnotItem()
        {
            return (int) base.Get<SysSettingDao>().IsnotItem();
        }

        public virtual int IsnotItemCls()
        {
            return (int) base.Get<SysSettingDao>().IsnotItemCls();
        }

        public virtual int IsnoSupplierRegion()
        {
            return (int) base.Get<SysSettingDao>().IsnoSupplierRegion();
        }

        public virtual int InSupplier()
        {
            return (int) base.Get<SysSettingDao>().InSupplier();
        }

        public virtual int InCustomerRegion()
        {
            return (int) base.Get<SysSettingDao>().InCustomerRegion();
        }

        public virtual int InCustomer()
        {
            return (int) base.Get<SysSettingDao>().InCustomer();
        }

        public virtual int InVipRegion()
        {
            return (int) base.Get<SysSettingDao>().InVipRegion();
        }

        public virtual int InVip()
        {
            return (int) base.Get<SysSettingDao>().InVip();
        }

        public virtual string selectVolume()
        {
            return base.Get<SysSettingDao>().selectVolume();
        }

        public virtual string selectWeight()
        {
            return base.Get<SysSettingDao>().selectWeight();
        }

        public virtual int GetFontSize()
        {
            return base.Get<SysSettingDao>().GetFontSize();
        }

        public virtual bool GetValue()
        {
            return base.Get<SysSettingDao>().GetValue();
        }

        public virtual bool GetBackUpDB(string sql)
        {
            return base.Get<SysSettingDao>().GetBackUpDB(sql);
        }

        public virtual string GetDataBasePath()
        {
            return base.Get<SysSettingDao>().GetDataBasePath();
        }

        public virtual int getRegion_LevelLength()
        {
            return base.Get<SysSettingDao>().getRegion_LevelLength();
        }

        public virtual int getRegion_Levels()
        {
            return base.Get<SysSettingDao>().getRegion_Levels();
        }

        public virtual int getAutoId_Length()
        {
            return base.Get<SysSettingDao>().getAutoId_Length();
        }

        public virtual void ExecPromotionSendGiftJob()
        {
            base.Get<SysSettingDao>().ExecPromotionSendGiftJob();
        }

        public virtual void DeleteRptColumnSetting()
        {
            base.Get<SysSettingDao>().DeleteRptColumnSetting();
        }

        public virtual DataTable GetSysSettingByKeys(string keys)
        {
            return base.Get<SysSettingDao>().GetSysSettingByKeys(keys);
        }

        public virtual void UpdateReportFormatString(string FormatString)
        {
            base.Get<SysSettingDao>().UpdateReportFormatString(FormatString);
        }

        public virtual DataTable SelectNoneMatterCardBranchVip()
        {
            // Converts the reader returned by the DAO into a DataTable with
            // DbUtil.ConvertTableFromReader.
            return DbUtil.ConvertTableFromReader(base.Get<SysSettingDao>().SelectNoneMatterCardBranchVip());
        }
    }
}
