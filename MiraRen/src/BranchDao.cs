/*
 * Reads data from the Branch table in two ways. Load fills one Branch object from a fixed column
 * list, found by Id, and converts each column through BaseUtil. GetList returns every column of
 * the matching rows as an untyped DataTable, filtered by a condition the caller supplies.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using Quanerel.Core;
using JalnoVo;

namespace MiraRen
{
    public class BranchDao : SQLiteHelper
    {
        /// <summary>
        /// Each instance prepares its base helper here, before any query method is called.
        /// </summary>
        public BranchDao()
        {
            CreateConnectionString_Base();
        }

        public Branch Load(string Id)
        {
            // The line breaks and padding inside the literal are only whitespace to SQL. Each
            // selected column name must match a key read from the reader below.
            String sSql = " select Id,\r\n                                                    Name,\r\n                                                    ParentId,\r\n                                                    POSFlag,\r\n                                                    SystemId,\r\n                                                    UseFlag,\r\n                                                    DefaultPOSStorage,\r\n                                                    Property,\r\n                                                    ReceiptPrintFlag,\r\n                                                    SavingCardFlag,\r\n                                                    DeliveryBranchId,\r\n                                                    Other2,\r\n                                                    LeagueCreditLine ,\r\n                                                    managescope,Addr,Tel,\r\n                                                    DutyTimeFlag,BranchDutyTime,\r\n                                                    UnionPayFlag,\r\n                                                    EInvoiceUrl,\r\n                                                    RoundFlag,\r\n                                                    SalesManFlag,\r\n                                                    RequestBeginTime,\r\n                                                    RequestEndTime\r\n                                               from Branch where Id=@Id ";
            // A null Id is turned into an empty string, so the parameter always has a value. A
            // null Id then finds only rows whose Id is empty.
            SQLiteParameter[] param = new SQLiteParameter[] { new SQLiteParameter("@Id", Id ?? string.Empty) };
            // The object is created before reading. When no row matches, the caller gets a Branch
            // with default property values rather than null.
            Branch iList = new Branch();
            using (IDataReader dr = ExecuteReader_Base(sSql, param))
            {
                // If more than one row matched, each row overwrites the fields set by the one
                // before it, so the last row read is returned.
                while (dr.Read())
                {
                    iList.Id = BaseUtil.VarToStr(dr["Id"]);
                    iList.Name = BaseUtil.VarToStr(dr["Name"]);
                    iList.ParentId = BaseUtil.VarToStr(dr["ParentId"]);
                    iList.POSFlag = BaseUtil.VarToStr(dr["POSFlag"]);
                    iList.SystemId = BaseUtil.VarToStr(dr["SystemId"]);
                    iList.UseFlag = BaseUtil.VarToStr(dr["UseFlag"]);
                    iList.DefaultPOSStorage = BaseUtil.VarToStr(dr["DefaultPOSStorage"]);
                    iList.Property = BaseUtil.VarToStr(dr["Property"]);
                    iList.ReceiptPrintFlag = BaseUtil.VarToStr(dr["ReceiptPrintFlag"]);
                    iList.SavingCardFlag = BaseUtil.VarToStr(dr["SavingCardFlag"]);
                    iList.DeliveryBranchId = BaseUtil.VarToStr(dr["DeliveryBranchId"]);
                    iList.Other2 = BaseUtil.VarToStr(dr["Other2"]);
                    // LeagueCreditLine is the only column converted as a number here. All the
                    // others are read as strings.
                    iList.LeagueCreditLine = BaseUtil.VarToFloat(dr["LeagueCreditLine"]);
                    // The reader key uses the lower-case spelling from the select list, while the
                    // property name is capitalised.
                    iList.Managescope = BaseUtil.VarToStr(dr["managescope"]);
                    iList.Addr = BaseUtil.VarToStr(dr["Addr"]);
                    iList.Tel = BaseUtil.VarToStr(dr["Tel"]);
                    iList.DutyTimeFlag = BaseUtil.VarToStr(dr["DutyTimeFlag"]);
                    iList.BranchDutyTime = BaseUtil.VarToStr(dr["BranchDutyTime"]);
                    iList.UnionPayFlag = BaseUtil.VarToStr(dr["UnionPayFlag"]);
                    iList.EInvoiceUrl = BaseUtil.VarToStr(dr["EInvoiceUrl"]);
                    iList.RoundFlag = BaseUtil.VarToStr(dr["RoundFlag"]);
                    iList.SalesManFlag = BaseUtil.VarToStr(dr["SalesManFlag"]);
                    iList.RequestBeginTime = BaseUtil.VarToStr(dr["RequestBeginTime"]);
                    iList.RequestEndTime = BaseUtil.VarToStr(dr["RequestEndTime"]);
                }
            }
            return iList;
        }

        /// <summary>
        /// The where text is appended directly after "where 1=1", so it must be empty or begin with
        /// a connective. For example, " and UseFlag='1'" gives "select * from Branch where 1=1  and
        /// UseFlag='1'", and an empty string returns every branch.
        /// </summary>
        public DataTable GetList(string where)
        {
            string sSql = " select * from Branch where 1=1 " + where;
            return ExecuteDataTable_Base(sSql, null);
        }
    }
}
