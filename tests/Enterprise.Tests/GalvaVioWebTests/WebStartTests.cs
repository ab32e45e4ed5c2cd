/*
 * Starts the web globals with a test adapter and checks that WebSoftGlobal and WebArchGlobal share
 * it, that online counts and function powers come through SysUtil, that dictionary lists resolve
 * through the adapter's dictionary object, and that service clients are built from a registered
 * type. Start builds an HttpApplicationState through its non-public constructor and passes it with
 * the adapter to WebSoftGlobal.Init; the first two tests call it before reading any global. The
 * service client test instead registers TestSvcClient, whose EchoBiz reports what each Load
 * received.
 */
using System;
using System.Collections.Generic;
using System.Web;
using GalvaVio.Web;
using VellaVio.Web;
using Xunit;

namespace Enterprise.Tests.GalvaVioWebTests
{
    public class WebStartTests
    {
        public class TestAdapter : SoftGlobalAdapter
        {
            /// <summary>
            /// Public field so a test can choose what GetDictBiz hands out; Start sets it to a
            /// PayWayBiz.
            /// </summary>
            public object DictBiz;
            public override string GetUserID() { return "1001"; }
            public override string GetUserName() { return "admin"; }
            public override string GetUserBranchId() { return "00"; }
            public override string GetUserSuperGrantFlag() { return "1"; }
            public override bool GetUserNewQueryGrant() { return true; }
            /// <summary>
            /// Only function id '0101' may be browsed, which gives the test one allowed and one
            /// refused id.
            /// </summary>
            public override PowerItem GetUserPower(string funcid) { return new PowerItem { CanBrowse = funcid == "0101" }; }
            public override string GetUserProperty() { return null; }
            public override object GetDictBiz() { return DictBiz; }
        }

        public class PayWayBiz
        {
            /// <summary>
            /// Returns the one item ('1', 'Cash'); the test expects DictListAdapter("PayWay") to
            /// return this list.
            /// </summary>
            public List<DictSimpleItem> ListPayWay() { return new List<DictSimpleItem> { new DictSimpleItem("1", "Cash") }; }
        }

        public class EchoBiz
        {
            private Type _EntityType;
            public EchoBiz(Type entityType) { _EntityType = entityType; }
            /// <summary>
            /// Echoes the entity type's short name and the key, e.g. typeof(DateTime) with key 12
            /// gives 'DateTime:12'; since key is a string, an int key must reach here already as
            /// text.
            /// </summary>
            public object Load(string key) { return _EntityType.Name + ":" + key; }
        }

        public class TestSvcClient : SvcClient
        {
            /// <summary>
            /// Hands back an EchoBiz for the requested type, so Load results show what the client
            /// was built for.
            /// </summary>
            public override object GetBizObject(Type entityType) { return new EchoBiz(entityType); }
        }

        private static TestAdapter Start()
        {
            // HttpApplicationState has no public constructor, so Activator is called with
            // nonPublic true to build one outside a running web application.
            HttpApplicationState app = (HttpApplicationState)Activator.CreateInstance(typeof(HttpApplicationState), true);
            TestAdapter adapter = new TestAdapter { DictBiz = new PayWayBiz() };
            WebSoftGlobal.Init(app, adapter);
            return adapter;
        }

        [Fact]
        public void InitBindsTheAdapterForBothGlobalsAndCountsOnlineUsers()
        {
            TestAdapter adapter = Start();

            Assert.Same(adapter, WebSoftGlobal.Adapter);
            Assert.Same(adapter, WebArchGlobal.Adapter);
            // The count is expected to be 0 right after Init and to rise by one per
            // AddOnlineCount.
            Assert.Equal(0, SysUtil.GetOnlineCount());
            SysUtil.AddOnlineCount();
            SysUtil.AddOnlineCount();
            Assert.Equal(2, SysUtil.GetOnlineCount());
            Assert.True(SysUtil.GetFuncPower("0101").CanBrowse);
            Assert.False(SysUtil.GetFuncPower("0102").CanBrowse);
            // An empty function id is expected to throw, not to return a refused PowerItem.
            Assert.Throws<Exception>(() => SysUtil.GetFuncPower(""));
        }

        [Fact]
        public void DictListAdapterListsThroughTheAdaptersDictBiz()
        {
            Start();

            IListAdapter payWays = new DictListAdapter("PayWay");
            List<DictSimpleItem> items = (List<DictSimpleItem>)payWays.GetItems();
            Assert.Equal("Cash", items[0].Name);
            // A dictionary name with no list behind it fails, and the message names it.
            Exception e = Assert.Throws<Exception>(() => ((IListAdapter)new DictListAdapter("Unit")).GetItems());
            Assert.Contains("Unit", e.Message);
        }

        [Fact]
        public void SvcClientComesFromTheRegisteredTypeAndPassesKeysAsText()
        {
            WebGlobal.SetSvcClientType(typeof(TestSvcClient));

            // CreateSvcClient builds its client from the type registered just before.
            SvcClient client = WebGlobal.CreateSvcClient(typeof(DateTime));

            Assert.Equal("DateTime:12", client.Load(12));
        }
    }
}
