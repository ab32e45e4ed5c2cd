/*
 * Maintains voucher sheet number records. Batch inserts and updates each run as one transaction,
 * and Insert3 calls a DAO method for each sheet number before inserting it. Date-range listing and
 * deletion by id go straight to VoucherSheetNoDao.
 */
using System;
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
    public class VoucherSheetNoBiz : EntityBiz<VoucherSheetNoBiz, VoucherSheetNo>
    {
        [Transaction]
        public virtual void Insert2(List<VoucherSheetNo> entitys)
        {
            foreach (VoucherSheetNo entity in entitys)
            {
                // Each entity goes through this.Insert, so overrides apply, and a failure rolls
                // back the whole batch.
                this.Insert(entity);   
            }
        }

        [Transaction]
        public virtual void Insert3(List<VoucherSheetNo> entitys)
        {
            foreach (VoucherSheetNo entity in entitys)
            {
                // The DAO call happens inside the loop, once for each entity and just before that
                // entity is inserted. Its return value is not used.
                this.Get<VoucherSheetNoDao>().IsDeleteVoucherSheetNo(entity.SheetNo);
                this.Insert(entity);
            }
        }

        public override void Insert(VoucherSheetNo entity)
        {
            base.Insert(entity);
        }

        [Transaction]
        public virtual void Update2(List<VoucherSheetNo> entitys)
        {
            foreach (VoucherSheetNo entity in entitys)
            {
                // Each update runs inside the batch transaction, so one failure undoes the earlier
                // updates in the list.
                this.Update(entity);
            }
        }

        public override void Update(VoucherSheetNo entity)
        {
            base.Update(entity);
        }

        public override void Delete(string sheetNo)
        {
            base.Delete(sheetNo);
        }

        //查找全部
        public virtual List<VoucherSheetNo> ListAll()
        {
            return this.Session.ListAll<VoucherSheetNo>();
        }

        public virtual DataTable LoadVoucherSheetNo(string beginDate,string endDate )
        {
            // The begin and end dates go to the DAO as strings.
            return this.Get<VoucherSheetNoDao>().LoadVoucherSheetNo(beginDate, endDate);
        }

        public virtual bool	deleteVoucherbyId(String id)
        {
		    bool	flag	=	false;
		
		    try {
			    // A row count of 0 gives false and any count above 0 gives true.
			    flag	=	this.Get<VoucherSheetNoDao>().deleteVoucherbyId(id) > 0;
		    }catch(Exception e) {
			    throw e;
		    }
		    return flag;
        }
    }



}
