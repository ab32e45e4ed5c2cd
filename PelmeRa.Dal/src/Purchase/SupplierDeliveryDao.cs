/*
 * Spreads each item's delivered quantity on a supplier delivery sheet across the enquiry request
 * lines listed in its VoucherId, all in one T-SQL batch. An outer cursor walks the delivery lines.
 * For each item and branch, a nested cursor walks the matching enquiry lines oldest first and adds
 * to their DeliveryQty. Nothing runs when sheetId is empty or when the sheet has no VoucherId.
 */
using System.Data.SqlClient;

using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Purchase
{
    public class SupplierDeliveryDao : BaseDao
    {
        #region 更新订货要货单的配送数量字段
        public void UpdateEnquiryRequestEntryQty(string sheetId)
        {
            if (!string.IsNullOrEmpty(sheetId))
            {
                // VoucherId holds comma-separated enquiry ids, and @cou counts down the matching
                // lines so that the last one receives whatever remains, even beyond its request.
                // Quantities are divided by UnitFactor before comparison and multiplied back
                // afterwards. For example, 30 delivered with factor 1 against requests of 20 and
                // 20: the first line is set to 20, 10 remain, and the last line gets +10. A
                // non-last line reached after the quantity runs out gets +0.
                const string sp_distributionQty =
                    @"
declare @VoucherId varchar(5000)
declare @DeliveryQty numeric(12,3)
declare @ItemId varchar(20)
declare @BranchId varchar(20)
declare @ActualQty numeric(12,3)
declare @DistributionQty numeric(12,3)
declare @VoucherCount int --有几单
declare @cou int	--最后一单
declare @EnquiryId varchar(20) --要货单号
declare @UnitFactor numeric(6,2) --要货规格
declare @EnquiryQty numeric(12,3) --要货数量
declare @ItemDeliveryQty numeric(12,3)--已配送数量
declare @ItemEnquiryQty numeric(12,3)--本次要货量
select @VoucherId=VoucherId  from SupplierDelivery where Id= @SheetId
if(ISNULL(@VoucherId,'')!='')
begin 
DECLARE SupplierDeliveryCursor CURSOR for select ItemId,BranchId,ActualQty from SupplierDeliveryEntry where sheetId= @SheetId
open SupplierDeliveryCursor	
fetch next from SupplierDeliveryCursor into @ItemId,@BranchId,@ActualQty
WHILE(@@FETCH_STATUS=0)  
	begin
	SET @DistributionQty =@ActualQty;	--配送单当前商品总配送数量		
		--有几单
		select @VoucherCount = COUNT(1) from  EnquiryRequest er inner join EnquiryRequestEntry en on er.Id = en.SheetId	 
		where BranchId=@BranchId and ItemId = @ItemId and SheetId in (select SplitContent  from Sys_Fn_Split_By_Char(@VoucherId,','));
		SET @cou =	@VoucherCount;	
		--找到此配送单下的原要货单信息,并按照要货日期由先到后排序,遍历  							
		DECLARE EnquiryCursor CURSOR for 
		select  SheetId,UnitFactor,EnquiryQty,DeliveryQty
				from EnquiryRequest er inner join EnquiryRequestEntry en on er.Id = en.SheetId	
				where BranchId=@BranchId and ItemId = @ItemId and SheetId in (select SplitContent  from Sys_Fn_Split_By_Char(@VoucherId,',')) order by er.OperDate ASC		
		open EnquiryCursor	
		fetch next from EnquiryCursor into @EnquiryId,@UnitFactor,@EnquiryQty,@ItemDeliveryQty
			WHILE(@@FETCH_STATUS=0)  
			begin
				set @DistributionQty=@DistributionQty/@UnitFactor  --除以要货规格后计算
				if(@cou =1)--如果循环到最后一个要货单,要货数量不管多少,都把剩余分配的配送数量给它
				begin
					update EnquiryRequestEntry set DeliveryQty =ISNULL(DeliveryQty,0)+ @DistributionQty where SheetId = @EnquiryId and ItemId =@ItemId
				end
				else
				begin	
					set @ItemEnquiryQty = @EnquiryQty - ISNULL(@ItemDeliveryQty,0) --本次要货量 = 总要货量 - 已配送量
					if(@DistributionQty>=@ItemEnquiryQty)--配送数量大于本次要货数量,就满足其要货数量
					begin
						update EnquiryRequestEntry set DeliveryQty = @EnquiryQty where SheetId = @EnquiryId and ItemId =@ItemId
						set @DistributionQty -=@ItemEnquiryQty
					end
					else--配送数量不够要货数量,剩余配送量全部给它,先到先得,到下张单货就没了,给配送0
					begin
						update EnquiryRequestEntry set DeliveryQty =ISNULL(DeliveryQty,0)+ @DistributionQty where SheetId = @EnquiryId and ItemId =@ItemId
						SET @DistributionQty =0;
					end
				end
				SET @cou -=1;
				set @DistributionQty=@DistributionQty*@UnitFactor	--乘以要货规格变成库存数量
				fetch next from EnquiryCursor into @EnquiryId,@UnitFactor,@EnquiryQty,@ItemDeliveryQty  
			end   
			CLOSE EnquiryCursor  
			DEALLOCATE EnquiryCursor  
fetch next from SupplierDeliveryCursor into @ItemId,@BranchId,@ActualQty
end   
CLOSE SupplierDeliveryCursor  
DEALLOCATE SupplierDeliveryCursor
end";
                // @SheetId is the only parameter bound; every other variable is declared inside
                // the batch.
                Context.Execute(sp_distributionQty, new SqlParameter("@SheetId", sheetId));
            }
        }
        #endregion

    }
}
