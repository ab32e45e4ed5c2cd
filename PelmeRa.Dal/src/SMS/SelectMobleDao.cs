/*
 * Counts and pages people with mobile numbers: assistants, customers, operators, suppliers and
 * VIPs. Each kind has a count method and a page method that share one join set, so a caller's
 * SqlFilter can use the same table aliases in both. The filter is raw SQL condition text pasted
 * after WHERE. Pages are picked by a 1-based, inclusive RowId range from row_number(). Every query
 * runs through the inherited base.Context and returns either a scalar or an IDataReader; the class
 * holds no other state.
 */
namespace PelmeRa.Dal.SMS
{
    using LanteTec.Dal;
    using ZalvoRa.Core;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Stateless: each method builds one SQL string from its arguments and runs it once, so methods
    /// may be called in any order. The join aliases in a Count method and its PickData partner must
    /// be kept in step, since one SqlFilter is meant to work against both.
    /// </summary>
    public class SelectMobleDao : BaseDao
    {
        // Methods
        public int GetAssistantMobileCount(string SqlFilter)
        {
            // The filter is followed by " and a.SalesmanFlag='1'", and AND binds tighter than OR.
            // A filter like "x or y" therefore becomes x OR (y AND flag), so OR filters should be
            // wrapped in parentheses.
            string sql = "select count(*)  from Operator a left join (select OptionId as Id, OptionName as Name from DictTable \r\n                            where DictType = 'OpratorStatus') c on c.Id = a.Status where " + SqlFilter + " and a.SalesmanFlag='1' ";
            // COUNT(*) always returns one row. Convert.ToInt32 turns the boxed scalar into an int,
            // and gives 0 if the scalar is null.
            return Convert.ToInt32(base.Context.GetScalar(sql, new SqlParameter[0]));
        }

        /// <summary>
        /// StartRow and EndRow are 1-based and inclusive: 21 and 40 return up to 20 rows, and a
        /// range past the last row returns an empty reader.
        /// </summary>
        public IDataReader GetAssistantMobilePickData(int StartRow, int EndRow, string SqlFilter)
        {
            // The inner select applies the filter and the SalesmanFlag='1' condition. The middle
            // select numbers rows by the trimmed Id. The outer select keeps only RowIds in range,
            // so each page comes back with a leading RowId column.
            string sql = "SELECT  *\r\nFROM    ( SELECT    row_number() OVER ( ORDER BY t.Id ) AS RowId ,\r\n                    *\r\n          FROM      (select Rtrim(a.Id) as Id,a.Name as Name,a.Mobile as Mobile,a.BranchId as BranchId,a.CommissionRate as CommissionRate,a.Status as Status,c.Name as StatusName from Operator a left join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'OpratorStatus') c on c.Id = a.Status\r\n                  where " + SqlFilter + " and a.SalesmanFlag='1' ) as t)as y where y.RowId BETWEEN " + StartRow.ToString() + " AND " + EndRow.ToString();
            // The empty parameter array means every value, including the row bounds, is already in
            // the SQL text.
            return base.Context.GetRecordReader(sql, new SqlParameter[0]);
        }

        /// <summary>
        /// Counts customers for the same filter that GetCustomerMobilePickData pages over.
        /// </summary>
        public int GetCustomerMobileCount(string SqlFilter)
        {
            // The left outer joins add no columns to the count, but they make aliases such as
            // branch, branchCls, branchRegion, e, Moper, oper, salesman and z usable in SqlFilter.
            string sql = "select count(*)  from Customer a left outer join Branch branch on branch.Id = a.BranchId left outer join BranchCls branchCls on branchCls.Id = branch.BranchClsId left outer join BranchRegion branchRegion on branchRegion.Id = branch.BranchRegion left outer join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'SettleFlag') e on e.Id = a.SettleFlag left outer join Operator Moper on Moper.Id=a.ModifyOper left outer join Operator oper on oper.Id=a.OperId left outer join Operator salesman on salesman.Id=a.SalesMan left outer join CustomerRegion z on z.Id=a.CustomerRegionId where " + SqlFilter;
            return Convert.ToInt32(base.Context.GetScalar(sql, new SqlParameter[0]));
        }

        /// <summary>
        /// Returns only Id, Name and Mobile, plus the RowId column from the paging wrapper.
        /// </summary>
        public IDataReader GetCustomerMobilePickData(int StartRow, int EndRow, string SqlFilter)
        {
            // The same join set as GetCustomerMobileCount sits inside the row_number wrapper, so
            // one filter gives a count and pages that match it. Rows are ordered by the
            // right-trimmed customer Id.
            string sql = "SELECT  *\r\nFROM    ( SELECT    row_number() OVER ( ORDER BY t.Id ) AS RowId ,\r\n                    *\r\n          FROM      ( select Rtrim(a.Id) as Id,a.Name as Name,a.Mobile as Mobile from Customer a left outer join Branch branch on branch.Id = a.BranchId left outer join BranchCls branchCls on branchCls.Id = branch.BranchClsId left outer join BranchRegion branchRegion on branchRegion.Id = branch.BranchRegion left outer join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'SettleFlag') e on e.Id = a.SettleFlag left outer join Operator Moper on Moper.Id=a.ModifyOper left outer join Operator oper on oper.Id=a.OperId left outer join Operator salesman on salesman.Id=a.SalesMan left outer join CustomerRegion z on z.Id=a.CustomerRegionId where " + SqlFilter + ") as t)as y where y.RowId BETWEEN " + StartRow.ToString() + " AND " + EndRow.ToString();
            return base.Context.GetRecordReader(sql, new SqlParameter[0]);
        }

        /// <summary>
        /// Unlike GetAssistantMobileCount, this adds no SalesmanFlag condition, so every operator
        /// that matches the filter is counted.
        /// </summary>
        public int GetOperatorMobileCount(string SqlFilter)
        {
            // The aliases b (branch), d (status text), e (department), f (branch region) and g
            // (branch class) are the ones a filter may use. GetOperatorMobilePickData repeats
            // them.
            string sql = "select count(*)  from Operator a  left join Branch b on b.Id = a.BranchId  \r\n                               left join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'OpratorStatus') d on d.Id = a.Status\r\n                               left join Department e on e.Id = a.DepartmentId\r\n                               left join BranchRegion f on f.Id = b.BranchRegion\r\n                               left join BranchCls g on g.Id = b.BranchClsId where " + SqlFilter;
            return Convert.ToInt32(base.Context.GetScalar(sql, new SqlParameter[0]));
        }

        /// <summary>
        /// Returns the wide operator row, including the grant and hide-price flag columns, for the
        /// requested RowId range.
        /// </summary>
        public IDataReader GetOperatorMobilePickData(int StartRow, int EndRow, string SqlFilter)
        {
            // Uses the same three-layer paging as the other pick methods. The inner select applies
            // the filter over the operator joins. row_number() over the trimmed Id assigns RowId,
            // and BETWEEN keeps the inclusive StartRow..EndRow slice.
            string sql = "SELECT  *\r\nFROM    ( SELECT    row_number() OVER ( ORDER BY t.Id ) AS RowId ,\r\n                    *\r\n          FROM      ( select Rtrim(a.Id) as Id,a.Name as Name,a.Status as Status,d.Name as StatusName,a.BranchId as BranchId,b.Name as BranchName,a.RoleId as RoleId,f.Id as BranchRegionId,f.Name as BranchRegionName,g.Id as BranchClsId,g.Name as BranchClsName,a.DepartmentId as DepartmentId,e.Name as DepartmentName,a.Password as Password,a.Caption as Caption,a.Tel as Tel,a.Mobile as Mobile,a.Addr as Addr,a.OperatorFlag as OperatorFlag,a.SalesmanFlag as SalesmanFlag,a.CashierFlag as CashierFlag,a.SuperGrantFlag as SuperGrantFlag,a.SubordinateGrantFlag as SubordinateGrantFlag,a.ParticularGrantFlag as ParticularGrantFlag,a.GrantBranch as GrantBranch,a.Memo as Memo,a.CashierGrant as CashierGrant,a.DiscountRate as DiscountRate,a.HideCostPriceFlag as HideCostPriceFlag,a.HideActualPriceFlag as HideActualPriceFlag,a.HideSalesPriceFlag as HideSalesPriceFlag,a.HideDeliveryPriceFlag as HideDeliveryPriceFlag,a.RequireValidateMacAddr as RequireValidateMacAddr from Operator a  left join Branch b on b.Id = a.BranchId  \r\n                   left join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'OpratorStatus') d on d.Id = a.Status\r\n                   left join Department e on e.Id = a.DepartmentId\r\n                   left join BranchRegion f on f.Id = b.BranchRegion\r\n                   left join BranchCls g on g.Id = b.BranchClsId where " + SqlFilter + ") as t)as y where y.RowId BETWEEN " + StartRow.ToString() + " AND " + EndRow.ToString();
            return base.Context.GetRecordReader(sql, new SqlParameter[0]);
        }

        /// <summary>
        /// Uses the same join aliases as GetSupplierMobilePickData, so a filter accepted here also
        /// fits the page query.
        /// </summary>
        public int GetSupplierMobileCount(string SqlFilter)
        {
            // Two DictTable lookups are joined under different aliases: b for SaleWay against
            // SellWay, and e for SettleFlag. Branch is joined twice, as branch for the owning
            // branch and d for the settle branch.
            string sql = "select count(*)  from Supplier a left outer join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'SaleWay') b on b.Id = a.SellWay left outer join Branch branch on branch.Id = a.BranchId left outer join BranchCls branchCls on branchCls.Id =branch.BranchClsId left outer join BranchRegion branchRegion on branchRegion.Id =branch.BranchRegion left outer join SupplierRegion c on c.Id = a.SupplierRegionId left outer join Branch d on d.Id = a.SettleBranchId left outer join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'SettleFlag') e on e.Id = a.SettleFlag left outer join Operator Moper on a.ModifyOper = Moper.Id left outer join Operator oper on a.OperId = oper.Id left outer join Operator salesman on a.SalesMan = salesman.Id where " + SqlFilter;
            return Convert.ToInt32(base.Context.GetScalar(sql, new SqlParameter[0]));
        }

        /// <summary>
        /// Works differently from the other pick methods. It first picks the Ids that belong to the
        /// page, then loads the full supplier rows for those Ids.
        /// </summary>
        public IDataReader GetSupplierMobilePickData(int StartRow, int EndRow, string SqlFilter)
        {
            // The inner query ranks matching supplier Ids by OperDate descending, then by Id, and
            // keeps the RowId range. For example, 1 and 10 take the ten newest. The outer query
            // reloads those suppliers through `a.Id in (...)` with all columns and sorts them only
            // by OperDate descending, so rows with equal OperDate have no fixed order within the
            // page. SqlFilter is applied only in the inner query. The result has no RowId column.
            string sql = "select Rtrim(a.Id) as Id,a.Name as Name,a.SupplierRegionId as SupplierRegionId,c.Name as SupplierRegionName,a.SellWay as SellWay,b.Name as SaleWayName,a.Status as Status,a.MnemonicCode as MnemonicCode,a.SalesMan as SalesMan,salesman.Name as SalesManName,a.PurchasePeriod as PurchasePeriod,a.DeliverDays as DeliverDays,a.Linkman as Linkman,a.Addr as Addr,a.Zip as Zip,a.Email as Email,a.Tel as Tel,a.Mobile as Mobile,a.Fax as Fax,a.Bank as Bank,a.AccountNo as AccountNo,a.TaxNo as TaxNo,a.BusinessLicenseNo as BusinessLicenseNo,a.CashBank as CashBank,a.CashBankHolder as CashBankHolder,a.CashBankAcctNo as CashBankAcctNo,a.SettleFlag as SettleFlag,e.Name as SettleFlagName,a.SettleDays as SettleDays,a.SettleBranchId as SettleBranchId,d.Name as SettleBranchName,a.SettleDay as SettleDay,a.CreditLine as CreditLine,a.BranchId as BranchId,branch.Name as BranchName,branchRegion.Id as BranchRegion,branchRegion.Name as BranchRegionName,branchCls.Id as BranchClsId,branchCls.Name as BranchClsName,a.OperId as OperId,oper.Name as OperName,a.OperDate as OperDate,a.ModifyOper as ModifyOper,Moper.Name as ModifyOperName,a.ModifyDate as ModifyDate,a.Other1 as Other1,a.Other2 as Other2,a.Other3 as Other3,a.Num1 as Num1,a.Num2 as Num2,a.Num3 as Num3,a.Addr1 as Addr1,a.Tel1 as Tel1,a.DistributionFlag as DistributionFlag  from Supplier a left outer join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'SaleWay') b on b.Id = a.SellWay left outer join Branch branch on branch.Id = a.BranchId left outer join BranchCls branchCls on branchCls.Id =branch.BranchClsId left outer join BranchRegion branchRegion on branchRegion.Id =branch.BranchRegion left outer join SupplierRegion c on c.Id = a.SupplierRegionId left outer join Branch d on d.Id = a.SettleBranchId left outer join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'SettleFlag') e on e.Id = a.SettleFlag left outer join Operator Moper on a.ModifyOper = Moper.Id left outer join Operator oper on a.OperId = oper.Id left outer join Operator salesman on a.SalesMan = salesman.Id where a.Id in (\r\n            SELECT KeyID FROM \r\n\t\t\t\t(SELECT row_number() OVER (ORDER BY f0 desc,KeyID) AS RowId, KeyID FROM (select a.Id as KeyID ,a.OperDate as f0  from Supplier a left outer join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'SaleWay') b on b.Id = a.SellWay left outer join Branch branch on branch.Id = a.BranchId left outer join BranchCls branchCls on branchCls.Id =branch.BranchClsId left outer join BranchRegion branchRegion on branchRegion.Id =branch.BranchRegion left outer join SupplierRegion c on c.Id = a.SupplierRegionId left outer join Branch d on d.Id = a.SettleBranchId left outer join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'SettleFlag') e on e.Id = a.SettleFlag left outer join Operator Moper on a.ModifyOper = Moper.Id left outer join Operator oper on a.OperId = oper.Id left outer join Operator salesman on a.SalesMan = salesman.Id where " + SqlFilter + ") a) as t where t.RowId BETWEEN " + StartRow.ToString() + " AND " + EndRow.ToString() + " ) order by  a.OperDate desc ";
            // Called through the overload with no parameter array, because the SQL carries no
            // parameters.
            return base.Context.GetRecordReader(sql);
        }

        /// <summary>
        /// COUNT over Vip with the same joins as the page query. The self-join alias vip on
        /// IntroduceCard lets a filter test the introducing card's fields.
        /// </summary>
        public int GetVipMobileCount(string SqlFilter)
        {
            // DictTable is joined three times, as d, e and f, for CardFlag, Status and SexFlag
            // text. Each join filters on its own DictType, so every code resolves against its own
            // option list.
            string sql = "select COUNT(*)  from Vip a  left join VipCls b on b.Id = a.VipClsId \r\n                           left join Branch c on c.Id = a.BranchId\r\n                           left join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'CardFlag') d on d.Id = a.CardFlag\r\n                           left join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'Status') e on e.Id = a.Status\r\n                           left join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'SexFlag') f on f.Id = a.Sex \r\n                           left join VipRegion g on g.Id=a.VipRegionId\r\n                           left join VipTrade h on h.Id=a.TradeId\r\n                           left join BranchRegion branchRegion on branchRegion.Id = c.BranchRegion\r\n                           left join BranchCls branchCls on branchCls.Id = c.BranchClsId\r\n                           left join Vip vip on vip.Id=a.IntroduceCard  where " + SqlFilter;
            return Convert.ToInt32(base.Context.GetScalar(sql, new SqlParameter[0]));
        }

        /// <summary>
        /// Returns one page of VIP rows with their lookup names, ordered by trimmed Id, for the
        /// inclusive RowId range.
        /// </summary>
        public IDataReader GetVipMobilePickData(int StartRow, int EndRow, string SqlFilter)
        {
            // The row_number ORDER BY uses the unqualified Id, which resolves to the trimmed Id
            // column of the derived table t. The filter sits inside t, so RowIds are numbered
            // after filtering and the range picks from matching VIPs only.
            string sql = "SELECT  *\r\nFROM    ( SELECT    row_number() OVER ( ORDER BY Id ) AS RowId ,\r\n                    *\r\n          FROM      (\r\n                      select Rtrim(a.Id) as Id,a.VipClsId as VipClsId,b.Name as VipClsName,a.CardFlag as CardFlag,d.Name as CardFlagName,a.OriginalId as OriginalId,a.FlowId as FlowId,a.Status as Status,e.Name as StatusName,a.BeginDate as BeginDate,a.EndDate as EndDate,a.MakeDate as MakeDate,a.SendDate as SendDate,a.BranchId as BranchId,c.Name as BranchName,branchRegion.Id as BranchRegionId,branchRegion.Name as BranchRegionName,branchCls.Id as BranchClsId,branchCls.Name as BranchClsName,a.Name as Name,a.Sex as Sex,f.Name as SexFlag,a.Height as Height,a.Grade as Grade,a.IdentityCardId as IdentityCardId,a.Weight as Weight,a.Tel as Tel,a.Mobile as Mobile,a.AcceptMessageFlag as AcceptMessageFlag,a.Zip as Zip,a.Email as Email,a.QQ as QQ,a.Birthday as Birthday,a.Addr as Addr,a.WorkUnit as WorkUnit,a.VipRegionId as VipRegionId,g.Name as VipRegionName,a.TradeId as TradeId,h.Name as TradeName,a.Deposit as Deposit,a.Dues as Dues,a.TotalConsTimes as TotalConsTimes,a.TotalConsAmt as TotalConsAmt,a.TotalIntegral as TotalIntegral,a.Integral as Integral,a.RechargingAmt as RechargingAmt,a.Balance as Balance,a.EncryptBalance as EncryptBalance,a.AncillaryId1 as AncillaryId1,a.AncillaryId2 as AncillaryId2,a.Password as Password,a.Other1 as Other1,a.Other2 as Other2,a.Other3 as Other3,a.Num1 as Num1,a.Num2 as Num2,a.Num3 as Num3,a.OperId as OperId,a.OperDate as OperDate,a.RegistDate as RegistDate,a.LoginAccount as LoginAccount,a.LoginPassword as LoginPassword,a.Sn as Sn,a.VipOnlinePayFlag as VipOnlinePayFlag,a.IntroduceCard as IntroduceCard,Vip.Name as IntroduceCardName from Vip a  left join VipCls b on b.Id = a.VipClsId \r\n                   left join Branch c on c.Id = a.BranchId\r\n                   left join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'CardFlag') d on d.Id = a.CardFlag\r\n                   left join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'Status') e on e.Id = a.Status\r\n                   left join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'SexFlag') f on f.Id = a.Sex \r\n                   left join VipRegion g on g.Id=a.VipRegionId\r\n                   left join VipTrade h on h.Id=a.TradeId\r\n                   left join BranchRegion branchRegion on branchRegion.Id = c.BranchRegion\r\n                   left join BranchCls branchCls on branchCls.Id = c.BranchClsId\r\n                   left join Vip vip on vip.Id=a.IntroduceCard  where " + SqlFilter + ") as t)as y where y.RowId BETWEEN " + StartRow.ToString() + " AND " + EndRow.ToString();
            // As in the other pick methods, the bounds and filter are already part of the SQL
            // text, so the parameter array is empty.
            return base.Context.GetRecordReader(sql, new SqlParameter[0]);
        }
    }
}
