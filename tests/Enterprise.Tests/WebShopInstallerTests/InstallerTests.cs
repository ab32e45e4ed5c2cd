/*
 * Tests how the installer chooses a product and the first half of an install. ConstConfig reads
 * the static MultiVersion_Type, and GlobalConfig statics hold the database, site and port that
 * Install uses, so each test sets them before acting. The install test builds empty Pos, Wcf and
 * WebShop folders beside the test assembly. It runs Install until it throws at the
 * application-pool step, then reads back the Web.config it wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WebShopInstaller;
using Xunit;

namespace Enterprise.Tests.WebShopInstallerTests
{
    public class InstallerTests
    {
        [Theory]
        [InlineData(null, "Web1")]
        [InlineData("wx", "Web1")]
        [InlineData("bldpro", "BLDPRO")]
        public void VersionTypeChoosesProductIdAndName(string type, string prodId)
        {
            // Reset first so the default name is read for the standard version rather than left
            // over from an earlier case.
            MultiVersion.MultiVersion_Type = null;
            string defaultName = ConstConfig.ProdChsName;
            MultiVersion.MultiVersion_Type = type;

            Assert.Equal(prodId, ConstConfig.ProdId);
            // Only bldpro changes the product name; null and an unknown type such as wx keep the
            // default and map to Web1.
            Assert.Equal(type != "bldpro", ConstConfig.ProdChsName == defaultName);
        }

        // Install copies the package beside the installer, writes the WebShop Web.config, then
        // stops at the first IIS step: the IIS stand-in holds no application pools.
        [Theory]
        [InlineData(false, "ShopDb", "Shop", "")]
        [InlineData(true, "ShopDb_Test", "Shop_Test", "_Test")]
        public void InstallWritesConnectionStringAndSiteKeysBeforeIis(bool testEnv, string catalog, string virDir, string postfix)
        {
            string package = Path.GetDirectoryName(typeof(Installer).Assembly.Location);
            Directory.CreateDirectory(Path.Combine(package, "Pos"));
            Directory.CreateDirectory(Path.Combine(package, "Wcf"));
            Directory.CreateDirectory(Path.Combine(package, "WebShop"));
            File.WriteAllText(Path.Combine(package, "WebShop", "Web.config"),
                "<configuration><appSettings><add key=\"ConnectionString\" value=\"\" /></appSettings></configuration>");
            // A fresh GUID-named folder under the temp path keeps separate runs from sharing an
            // install location.
            string location = Path.Combine(Path.GetTempPath(), "webshopinst" + Guid.NewGuid().ToString("N"));
            GlobalConfig.InstallLocation = location + "/";
            GlobalConfig.DbServerName = "127.0.0.1";
            GlobalConfig.DbName = "ShopDb";
            GlobalConfig.WebShopWebSiteName = "Shop";
            GlobalConfig.WebSitePort = 8080;

            // The test environment installs beside the normal location with the suffix appended
            // directly, e.g. location_Test instead of location/.
            string target = testEnv ? location + postfix : location + "/";
            var installer = new Installer { IsInstallingTestEnv = testEnv };
            var ex = Assert.Throws<Exception>(() => installer.Install());
            // The failure comes from the application-pool step, so the copy and Web.config steps
            // before it have already run.
            Assert.StartsWith("应用池", ex.Message);

            var settings = XDocument.Load(Path.Combine(target, "WebShop", "Web.config")).Descendants("add")
                .ToDictionary(a => (string)a.Attribute("key"), a => (string)a.Attribute("value"));
            Assert.Equal("Provider=SQLOLEDB.1;Password=" + ConstConfig.EncryDbPwdWithBracket + ";User ID=webshop;Initial Catalog="
                + catalog + ";Data Source=127.0.0.1;", settings["ConnectionString"]);
            // The written string holds only the bracketed encrypted password, never the plain one,
            // yet decrypting it restores the plain password.
            Assert.DoesNotContain(ConstConfig.DbPwd, settings["ConnectionString"]);
            // the web app decrypts it (GalvaVio.Web/ZalvoRa.Core FileOperUtil.DecryConnString)
            Assert.Contains("Password=" + ConstConfig.DbPwd + ";", ZalvoRa.Core.FileOperUtil.DecryConnString(settings["ConnectionString"]));
            Assert.Equal(virDir, settings["webShopVirFolderName"]);
            // The wcf entry ends with port, site name, suffix and _wcf, e.g. :8080:Shop_Test_wcf
            // for the test environment.
            Assert.EndsWith(":8080:Shop" + postfix + "_wcf", settings["wcfPort"]);
            Assert.Equal(Path.Combine(target, @"Pos\InstallPack"), settings["posInstallPackDir"]);
            Directory.Delete(target, true);
        }
    }
}
