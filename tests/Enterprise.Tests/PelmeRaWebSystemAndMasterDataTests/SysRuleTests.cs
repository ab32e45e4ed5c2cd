/*
 * Checks system-administration controller answers that need no database. These are parsing a print
 * script into field settings, building an approval tree filter, and validating operator contact
 * details. A nested subclass exposes the protected filter builder.
 */
using Newtonsoft.Json.Linq;
using PelmeRa.Web.Controllers.Sys;
using PelmeRa.Web.Models;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebSystemAndMasterDataTests
{
    /// <summary>
    /// Rules of the system administration controllers (Controllers/Sys) that answer before any row
    /// is read.
    /// </summary>
    public class SysRuleTests
    {
        private class ApproveSettings : MultipleApproveSettingController
        {
            public string TreeFilter(object obj) { return OnTreeFilter(obj); }
        }

        [Fact]
        public void PrintTemplateFieldKeepsItsTypeAndIdWithoutQuotes()
        {
            // The text item's first argument "1@SheetNo" is split at the @ into type 1 and id
            // SheetNo. Both must come out without the surrounding quotes.
            string json = new PrintItemController().contextToHeaderSetting(
                "LODOP.PRINT_INIT(\"\");LODOP.ADD_PRINT_TEXTA(\"1@SheetNo\",10,30,100,20,\"No.\");");
            JToken item = JArray.Parse(json)[0];
            Assert.Equal("1", (string)item["printItemType"]);
            Assert.Equal("SheetNo", (string)item["printItemId"]);
        }

        [Fact]
        public void ApproveTreeFilterQuotesTheIdOnce()
        {
            string filter = new ApproveSettings().TreeFilter(JObject.Parse("{\"Id\":\"PO\"}"));
            // The id PO must appear in single quotes once in the sheet-type test and once in the
            // module test, never with doubled quotes.
            Assert.StartsWith(" and  (a.SheetType='PO' or ", filter);
            Assert.EndsWith("m.ModuleId='PO'))", filter);
        }

        [Fact]
        public void OperatorInfoWithoutMobileIsCheckedNotThrown()
        {
            // A null Mobile with a 17-character Tel must produce the validation message instead of
            // an exception.
            var info = new UpdateOperInfoController.UpdateOperInfoModel { Mobile = null, Tel = "01234567890123456" };
            var r = (ObjResult)new UpdateOperInfoController().ExecSave(info);
            Assert.Equal("请输入真实电话号码。", r.Msg);
        }
    }
}
