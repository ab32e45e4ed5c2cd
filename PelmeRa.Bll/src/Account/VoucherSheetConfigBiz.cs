/*
 * Maintains voucher sheet configuration and gathers the data used to build accounting vouchers.
 * Configuration rows are inserted or updated in batches, and each batch is one transaction.
 * Voucher lookups fill the parameters of a stored-procedure object and return its result set.
 * Lookups on branch, sheet type and voucher sheet number go through VoucherSheetConfigDao, and its
 * raw results are turned into DataTables with DbUtil.ConvertTable.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Model;
using LanteTec.Bll;
using LanteTec.Dal;
using PelmeRa.Dal;
using PelmeRa.Dal.Account;
using PelmeRa.Model.Account;

namespace PelmeRa.Bll.Account
{
    public class VoucherSheetConfigBiz: EntityBiz<VoucherSheetConfigBiz,VoucherSheetConfig>
    {

        [Transaction]
        public virtual void Insert2(List<VoucherSheetConfig> entitys)
        {
            // The loop calls this.Insert for each entity, so any override of Insert also applies
            // here. An empty list does nothing, and if one insert fails the whole batch is rolled
            // back.
            foreach(VoucherSheetConfig entity in entitys)
            {
                this.Insert(entity);   
            }
        }

        public override void Insert(VoucherSheetConfig entity)
        {
            base.Insert(entity);
        }

        [Transaction]
        public virtual void Update2(List<VoucherSheetConfig> entitys)
        {
            // Same batch rule as Insert2: each entity goes through Update inside one transaction.
            foreach (VoucherSheetConfig entity in entitys)
            {
                this.Update(entity);
            }
        }

        //查找全部
        public virtual List<VoucherSheetConfig> ListAll()
        {
            return this.Session.ListAll<VoucherSheetConfig>();
        }

        //查找一个
        public virtual VoucherSheetConfig SearchBy(string Id)
        {
            return this.Session.SearchBy<VoucherSheetConfig>("Id", Id);
        }

        //判断Id是否存在
        public virtual bool IsExistId(string id)
        {
            VoucherSheetConfig entity = this.Session.SearchBy<VoucherSheetConfig>("Id", id);
            // A row found with an empty Id counts as not existing.
            if (entity != null && BaseUtil.VarToStr(entity.Id) != "")
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// The caller's SQL text is passed to the DAO as it is.
        /// </summary>
        public virtual DataTable GetStoreInfoFromBranch(string sql)
        {
            return DbUtil.ConvertTable(this.Get<VoucherSheetConfigDao>().GetStoreInfoFromBranch(sql));
        }

        public virtual DataTable GetSheetTypeInfo()
        {
            return DbUtil.ConvertTable(this.Get<VoucherSheetConfigDao>().GetSheetTypeInfo());
        }

        public virtual bool IsInsertVoucherSheetNo(DataTable dt)
        {
            // The whole table goes to the DAO, and the DAO decides the result.
            return this.Get<VoucherSheetConfigDao>().IsInsertVoucherSheetNo(dt);
        }

        public virtual DataTable GetVoucherSheetNoInfo(string sheetType, string voucherFromDate, string voucherDate, string financeTime, string storeList)
        {
            GetVoucherSheetNo _procedure = new GetVoucherSheetNo();

            _procedure.SheetType = sheetType;
            // The voucher start date is set on a lower-case property, while the other dates use
            // Pascal case.
            _procedure.voucherFromDate = voucherFromDate;
            _procedure.VoucherDate = voucherDate;
            _procedure.FinanceTime = financeTime;
            _procedure.StoreList = storeList;
            return this.Session.GetProcDataTable(_procedure);
        }

        public virtual DataTable GetSheetInfoBySheetNos(string sheetType, string sheetNoList)
        {
            GetVoucherSheetInfo _procedure = new GetVoucherSheetInfo();
            _procedure.SheetType = sheetType;
            _procedure.SheetNoList = sheetNoList;
            return this.Session.GetProcDataTable(_procedure);
        }

        public virtual DataTable GetSheetVoucherData(string sheetType, string sheetNoList, string storeList, string sameSheetOneDate)
        {
            GetVoucherData _procedure = new GetVoucherData();

            _procedure.SheetType = sheetType;
            _procedure.SheetNoList = sheetNoList;
            _procedure.StoreList = storeList;
            // sameSheetOneDate goes to the procedure as OneDateFlag.
            _procedure.OneDateFlag = sameSheetOneDate;
            return this.Session.GetProcDataTable(_procedure);
        }

        public virtual DataSet GetTransferVoucherData(string sheetType, string sheetNoList, string storeList, string voucherDate, string financeTime, string isManySheet2OneCode, string createUserId)
        {
            GetTransferVoucherData _procedure = new GetTransferVoucherData();

            _procedure.SheetType = sheetType;
            _procedure.SheetNoList = sheetNoList;
            _procedure.StoreList = storeList;
            _procedure.VoucherDate = voucherDate;
            _procedure.FinanceTime = financeTime;
            _procedure.IsManySheet2OneCode = isManySheet2OneCode;
            _procedure.CreateUserId = createUserId;
            // GetProcDataSet is used here because the procedure can return more than one result
            // table.
            return this.Session.GetProcDataSet(_procedure);
        }

        public virtual DataTable GetTransferVoucherData2(GetTransferVoucherData p)
        {
            // The caller fills in the procedure object, and only a single table comes back.
            return this.Session.GetProcDataTable(p);
        }
    }
}
