/*
 * Checks that DbOpr adds a leading @ to names given without one, lets a second add of the same
 * name win, stores null as DBNull, and drops every parameter on ClearParameters.
 */
using System;
using Quanerel.Core;
using Xunit;

namespace Enterprise.Tests.QuanerelCoreTests
{
    public class DbOprTests
    {
        [Fact]
        public void ParametersAreNamedWithAtAndKeptUntilCleared()
        {
            DbOpr db = new DbOpr("Data Source=127.0.0.1;Initial Catalog=x", "MIS");
            db.AddStrP("SheetId", "A1");
            db.AddStrP("@SheetId", "A2");
            db.AddStrP("VipId", null);
            Assert.Equal("A2", db.GetOutPValue("@SheetId"));
            Assert.Equal(DBNull.Value, db.GetOutPValue("VipId"));

            db.ClearParameters();
            Assert.Throws<ArgumentException>(() => db.GetOutPValue("SheetId"));
        }
    }
}
