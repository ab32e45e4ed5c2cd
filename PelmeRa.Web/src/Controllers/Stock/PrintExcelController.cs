/*
 * Reads and saves the price-tag printing settings for the current user's organization. GetLoadData
 * loads a dictionary table plus four settings by key and returns them, with three turned into
 * booleans. DoSaveEntity takes the same four values from the posted object. It writes each back as
 * a SysSetting, storing the booleans as "1" or "0" so a later load reads them back the same way.
 */
using ZalvoRa.Core;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Results;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using System.Data.OleDb;
using System.Web;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Stock
{
    public class PrintExcelController : BasePageController
    {
        protected override string GetFuncId()
        {
            return "0812";
        }

        [HttpPost]
        public object GetLoadData()
        {
            var dt = EntityBiz<DictTableBiz, DictTable>.Proxy.GetDict("ValueRoundFlag", "1=1");
            var PriceTag_ChangeJin = EntityBiz<SysSettingBiz, SysSetting>.Proxy
                .LoadByKey("PriceTag_ChangeJin", Sess.User.OrganNo);
            var PriceTag_BalanceDisposeType = EntityBiz<SysSettingBiz, SysSetting>.Proxy
                .LoadByKey("PriceTag_BalanceDisposeType", Sess.User.OrganNo);
            var PriceTag_PrintNum = EntityBiz<SysSettingBiz, SysSetting>.Proxy
                .LoadByKey("PriceTag_PrintNum", Sess.User.OrganNo);
            var PriceTag_PrintSupplier = EntityBiz<SysSettingBiz, SysSetting>.Proxy
                .LoadByKey("PriceTag_PrintSupplier", Sess.User.OrganNo);
            // The booleans are parsed differently: ChangeJin and PrintNum are true for any value
            // but "0", so a null or empty value reads as true, while PrintSupplier is true only
            // for exactly "1", so a null value reads as false.
            return new
            {
                dt,
                PriceTag_ChangeJin = PriceTag_ChangeJin.Value == "0" ? false : true,
                PriceTag_BalanceDisposeType = PriceTag_BalanceDisposeType.Value,
                PriceTag_PrintNum = PriceTag_PrintNum.Value == "0" ? false : true,
                PriceTag_PrintSupplier = PriceTag_PrintSupplier.Value == "1" ? true : false,
            };
        }

        [System.Web.Http.AcceptVerbs("Post")]
        public PelmeRa.Web.Models.ObjResult DoSaveEntity(dynamic obj)
        {
            PelmeRa.Web.Models.ObjResult result = new PelmeRa.Web.Models.ObjResult();
            // Status stays 0 unless every save and the log call finish; an exception from any step
            // leaves no success result.
            result.Status = 0;
            result.Msg = "";
            // Each field is turned into a string before VarToBool, so a missing or dynamic value
            // goes through the same string conversion.
            var ChangeJin = BaseUtil.VarToBool(BaseUtil.VarToStr(obj.Jin));
            var BalanceDisposeType = BaseUtil.VarToStr(obj.BalanceDisposeType);
            var PriceTag_PrintNum = BaseUtil.VarToBool(BaseUtil.VarToStr(obj.PriceTagPrintNum));
            var PriceTag_PrintSupplier = BaseUtil.VarToBool(BaseUtil.VarToStr(obj.PriceTagPrintSupplier));

            var setChangeJin = new SysSetting() { Id = "PriceTag_ChangeJin", Name = "价签打印将公斤转换为斤" };
            setChangeJin.Value = ChangeJin ? "1" : "0";
            EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setChangeJin);

            var setBalanceDisposeType = new SysSetting() { Id = "PriceTag_BalanceDisposeType", Name = "价签打印余额处理方式" };
            // BalanceDisposeType is saved as the raw string, unlike the other three, matching how
            // GetLoadData returns it unconverted.
            setBalanceDisposeType.Value = BalanceDisposeType;
            EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setBalanceDisposeType);

            var setPrintNum = new SysSetting() { Id = "PriceTag_PrintNum", Name = "打印份数以单据中的数量为准" };
            setPrintNum.Value = PriceTag_PrintNum ? "1" : "0";
            EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setPrintNum);

            var setPrintSupplier = new SysSetting() { Id = "PriceTag_PrintSupplier", Name = "显示供应商信息" };
            setPrintSupplier.Value = PriceTag_PrintSupplier ? "1" : "0";
            EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setPrintSupplier);
            // The log entry is written only after all four settings have been saved.
            Share.Log("价签打印", "价签打印保存成功。");
            result.Status = 1;
            return result;
        }
    }
}
