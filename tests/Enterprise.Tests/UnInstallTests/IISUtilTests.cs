using System.DirectoryServices;
using System.Linq;
using UnInstall;
using Xunit;

namespace Enterprise.Tests.UnInstallTests
{
    public class IISUtilTests
    {
        // A site as the installer leaves it: bindings, a name, Root, and the app under Root.
        private static void AddSite(string id, string comment, string bindings, params string[] apps)
        {
            // The id becomes the site's node name under W3SVC. In ServerBindings ":8081:" means
            // any address, port 8081 and no host header.
            var site = new DirectoryEntry("IIS://localhost/W3SVC").Children.Add(id, "IIsWebServer");
            site.Properties["ServerBindings"].Value = bindings;
            // A null comment leaves ServerComment unset, which gives the Orphan site no name.
            if (comment != null) site.Properties["ServerComment"][0] = comment;
            var root = site.Children.Add("Root", "IIsWebVirtualDir");
            foreach (var app in apps)
            {
                var dir = root.Children.Add(app, "IIsWebVirtualDir");
                dir.Properties["Path"][0] = @"D:\Shop\" + app;
                dir.Invoke("AppCreate", true);
            }
            // Every site also gets an app named NoPath with no Path, so listing always meets an
            // app without a physical path.
            root.Children.Add("NoPath", "IIsWebVirtualDir").Invoke("AppCreate", true);
        }

        [Fact]
        public void RetrieveAllVirtualDirsListsAppsWithPathAndSitePort()
        {
            AddSite("9001", "ListShop", ":8081:", "WebShop");
            AddSite("9002", null, ":8082:", "Orphan");

            // Filtering by site name keeps other sites on the machine out of the check.
            var dirs = IISUtil.RetrieveAllVirtualDirs().Where(d => d.WebSitName == "ListShop").ToList();

            var dir = Assert.Single(dirs);
            Assert.Equal("WebShop", dir.Name);
            Assert.Equal("8081", dir.Port);
            Assert.Equal(@"D:\Shop\WebShop", dir.PhysicalPath);
            // The app of the site without a name must not be listed at all.
            Assert.DoesNotContain(IISUtil.RetrieveAllVirtualDirs(), d => d.Name == "Orphan");
        }

        [Fact]
        public void DeleteVirDirRemovesTheNamedAppOfThatSiteOnly()
        {
            AddSite("9003", "DelShop", ":8083:", "WebShop", "WebShop_Test");

            // The name is given in capitals. The match must ignore case, yet leave WebShop_Test
            // alone even though it starts with the same name.
            IISUtil.DeleteVirDir(new VirtualDir("WEBSHOP") { WebSitName = "DelShop" });

            var left = IISUtil.RetrieveAllVirtualDirs().Where(d => d.WebSitName == "DelShop").Select(d => d.Name);
            Assert.Equal(new[] { "WebShop_Test" }, left);
            Assert.False(DirectoryEntry.Exists("IIS://localhost/W3SVC/9003/Root/WebShop"));
        }

        [Fact]
        public void VirtualDirShortNameAndUrl()
        {
            // The path ends in a backslash and a space, and ShortName must still come out as the
            // last folder name, app.
            var dir = new VirtualDir("WebShop") { PhysicalPath = @"C:\web\app\ " };
            Assert.Equal("app", dir.ShortName);
            Assert.EndsWith("/WebShop", dir.FullUrl);
            // With no port set, no :80 appears in the URL. Once Port is set, it follows the host
            // in the URL.
            Assert.DoesNotContain(":80/", dir.FullUrl);
            dir.Port = "8080";
            Assert.EndsWith(":8080/WebShop", dir.FullUrl);
        }
    }
}
