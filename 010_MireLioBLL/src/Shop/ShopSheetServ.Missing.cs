using System;
using System.Collections.Generic;
using ElleRio.Sheet;

namespace MireLio.BLL.Shop
{
    /// <summary>
    /// The members of ShopSheetServ that its callers (ShopWCFService, the POS API) use and none of
    /// the ShopSheetServ pieces holds. Their inserts are not in the tree, so each throws
    /// NotSupportedException naming the member.
    /// </summary>
    public partial class ShopSheetServ
    {
        /// <summary>
        /// 上传零售单 (ShopWCFService.InsertRetailEntity)
        /// </summary>
        public static List<RetailEntity> InsertRetailEntity(bool Retail_OpenYs, List<RetailEntity> list, out double RebateAmt, out double RebateIntegral, out double FinalAmt, out double FinalIntegral, bool isPos = true)
        {
            throw new NotSupportedException("ShopSheetServ.InsertRetailEntity: 本版本不含此数据方法 (its insert is not in this build)");
        }

        /// <summary>
        /// 新增外卖单 (ShopWCFService.InsertEvtatixRetailEntity)
        /// </summary>
        public static List<EvtatixRetailEntity> InsertEvtatixRetailEntity(List<EvtatixRetailEntity> list)
        {
            throw new NotSupportedException("ShopSheetServ.InsertEvtatixRetailEntity: 本版本不含此数据方法 (its insert is not in this build)");
        }
    }
}
