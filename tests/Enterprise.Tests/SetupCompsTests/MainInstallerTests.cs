/*
 * Checks that MainInstaller takes host, port and path from the setup file name in the sourcedir
 * parameter. It then writes both WCF client endpoint addresses into BravoVo.exe.config next to the
 * assembly. It also checks that ModiWCFUrl throws when that config is absent.
 */
using System.Collections;
using System.Configuration.Install;
using System.IO;
using PelmeRa_SetupComps;
using Xunit;

namespace Enterprise.Tests.SetupCompsTests
{
    public class MainInstallerTests
    {
        /// <summary>
        /// The second case puts an XML comment node before the endpoints, and the rewrite has to
        /// get past it.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("<!-- shop -->")]
        public void InstallWritesWcfAddressFromSetupFileName(string comment)
        {
            string binDir = Path.GetDirectoryName(typeof(MainInstaller).Assembly.Location);
            string config = Path.Combine(binDir, "BravoVo.exe.config");
            File.WriteAllText(config, "<configuration><system.serviceModel><client>" + comment
                + "<endpoint name=\"IShopWCFService\" address=\"x\" />"
                + "<endpoint name=\"IWebPosUpgradeWCFService\" address=\"y\" />"
                + "</client></system.serviceModel></configuration>");
            string src = Path.Combine(Path.GetTempPath(), "setupcomps_src");
            Directory.CreateDirectory(src);
            // The bracketed part splits at underscores into host shop01, port 8080 and path
            // Pos_Wcf. The asserted addresses are built from these.
            File.WriteAllText(Path.Combine(src, "PelmeRa_Setup[shop01_8080_Pos_Wcf].exe"), "");

            // Install needs a Context, and sourcedir is read from its Parameters.
            var installer = new MainInstaller { Context = new InstallContext() };
            installer.Context.Parameters["sourcedir"] = src;
            installer.Install(new Hashtable());

            string text = File.ReadAllText(config);
            Assert.Contains("http://shop01:8080/Pos_Wcf/wcf/shop/shopwcfservice.svc", text);
            Assert.Contains("http://shop01:8080/Pos_Wcf/wcf/WebPosUpgrade/WebPosUpgradeWCFService.svc", text);
        }

        [Fact]
        public void ModiWcfUrlRefusesMissingConfig()
        {
            string binDir = Path.GetDirectoryName(typeof(MainInstaller).Assembly.Location);
            // Removes the config the other test writes, so ModiWCFUrl finds none.
            File.Delete(Path.Combine(binDir, "BravoVo.exe.config"));
            Assert.Throws<System.Exception>(() => QuanerelInstaller.ModiWCFUrl("s", "80", "a"));
        }
    }
}
