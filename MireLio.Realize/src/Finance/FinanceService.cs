using MireLio.BLL.Shop;
using MireLio.Contract.IFinance;
using ElleRio;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Activation;

namespace MireLio.Realize.Finance
{
    // 注意: 如果更改此处的类名“FinanceService”，也必须更新 Web.config 中对“FinanceService”的引用。
    /// <summary>
    /// 财务确认服务
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class FinanceService : IFinanceService
    {
        public string Test2()
        {
            return "tst123123";
        }
        /// <summary>
        /// Calls getinterfacedata with mode "A" and every other argument empty.
        /// </summary>
        public System.IO.Stream Test1()
        {
            return getinterfacedata("", "", "", "A", "","","");
        }
        /// <summary>
        /// 获取接口数据
        /// </summary>
        /// <param name="branchNo">连锁编码</param>
        /// <param name="endDate">截止日期</param>
        /// <param name="memo">备注</param>
        /// <param name="mode">业务类型</param>
        /// <param name="sheetno">单号</param>
        /// <param name="sheetType">单据类型</param>
        /// <param name="startDate">起始日期</param>
        /// <returns></returns>
        public System.IO.Stream getinterfacedata(string branchNo, string endDate, string memo, string mode, string sheetno, string sheetType, string startDate)
        {
           // Arguments follow the same alphabetical order as the BLL method. Since all are
           // strings, a swapped pair such as startDate and endDate would still compile.
           return   BaseInfoServ.getinterfacedata(branchNo, endDate, memo, mode, sheetno, sheetType, startDate);
        }
        /// <summary>
        /// 导入数据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public System.IO.Stream doOFSql(FinanceEntity entity)
        {
            // The stream from the BLL is returned as is.
            return BaseInfoServ.doOFSql(entity);
        }
    }
}
