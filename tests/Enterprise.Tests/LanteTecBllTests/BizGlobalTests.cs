/*
 * Tests business calls made through proxies from BizGlobal.GetProxy. Each call's context comes
 * from a provider that keeps the last one it made, and the global's before-dispatch hook can be
 * made to throw. The tests check that the right overload runs, that base and derived types get
 * their own proxies, and that a refused call leaves its connection closed.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using Xunit;

namespace Enterprise.Tests.LanteTecBllTests
{
    // Business calls through the proxies of a BizGlobal, as PelmeRaBizGlobal makes them; each call
    // opens its own provider on a FakeDb. BizGlobal._Instance is the last global made, so these
    // share the "EntityGlobal" collection with the other tests that make one.
    [Collection("EntityGlobal")]
    public class BizGlobalTests
    {
        public class SheetBiz : BizObject
        {
            /// <summary>
            /// The return values are prefixed "one:" or "two:" so the test can see which overload
            /// the proxy ran.
            /// </summary>
            public virtual string Find(string id) { return "one:" + id; }
            public virtual string Find(string id, string branchId) { return "two:" + id + "@" + branchId; }
            public virtual string Load(string id) { return id; }
        }

        public class RedSheetBiz : SheetBiz
        {
        }

        private class Provider : DaoProvider
        {
            /// <summary>
            /// Overwritten by each CreateContext, so it holds only the context of the latest call.
            /// </summary>
            internal static DbContext Last;
            protected override DbContext CreateContext(string dbName) { return Last = new FakeDb().NewContext(); }
        }

        private class Global : BizGlobal
        {
            public bool Refuse;
            /// <summary>
            /// Registering Provider makes every call's context a FakeDb context, with no real
            /// database.
            /// </summary>
            public Global() { RegisterDaoProviderType(typeof(Provider)); }
            protected override void DoBeforeDispatch(BizContext context)
            {
                if (Refuse) throw new BizException("refused");
            }
        }

        [Fact]
        public void AnOverloadedMethodRunsTheOverloadCalled()
        {
            SheetBiz biz = new Global().GetProxy<SheetBiz>();

            Assert.Equal("one:S1", biz.Find("S1"));
            Assert.Equal("two:S1@01", biz.Find("S1", "01"));
        }

        [Fact]
        public void TheBaseTypeGetsItsOwnProxyAfterADerivedOne()
        {
            Global global = new Global();
            Assert.IsAssignableFrom<RedSheetBiz>(global.GetProxy<RedSheetBiz>());

            // Asking for the base type after the derived one must not return the derived proxy.
            Assert.False(global.GetProxy<SheetBiz>() is RedSheetBiz);
        }

        [Fact]
        public void AFailingBeforeDispatchHookClosesTheConnection()
        {
            SheetBiz biz = new Global { Refuse = true }.GetProxy<SheetBiz>();

            Assert.Throws<BizException>(() => biz.Load("S1"));
            // Provider.Last is the context opened for the refused Load; it must not be left
            // connected.
            Assert.False(Provider.Last.Connected);
        }
    }
}
