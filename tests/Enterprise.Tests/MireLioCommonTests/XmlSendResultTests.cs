/*
 * Tests of XmlSendResult, which maps DataTable rows onto entity objects by column name and writes
 * tables or entity lists as XML under a per-type element. Values are escaped on writing, so text
 * read back from the XML matches what was written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using MireLio.Common;
using MireLio.Common.Enums;
using Xunit;

namespace Enterprise.Tests.MireLioCommonTests
{
    public class XmlSendResultTests
    {
        /// <summary>
        /// The property names match the column names of the test tables.
        /// </summary>
        public class Brand
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public int IsDel { get; set; }
        }

        public class ItemBrand
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string CommType { get; set; }
        }

        [Fact]
        public void RowsMapByColumnNameWithIsDelInverted()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Id");
            dt.Columns.Add("Name");
            dt.Columns.Add("IsDel", typeof(int));
            // A DBNull Name must map to "", and IsDel is inverted: 1 becomes 0.
            dt.Rows.Add("01", DBNull.Value, 1);
            dt.Rows.Add("02", "B", 0);

            var list = XmlSendResult.ToEntityList<Brand>(dt);

            Assert.Equal("01", list[0].Id);
            Assert.Equal("", list[0].Name);
            Assert.Equal(0, list[0].IsDel);
            Assert.Equal(1, list[1].IsDel);
        }

        [Fact]
        public void BrandTemplateWritesOneElementPerRow()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Id");
            dt.Columns.Add("Name");
            dt.Columns.Add("CommType");
            dt.Rows.Add("01", "A&B", "1");

            // Each row becomes one ItemBrand_INFO element, with '&' escaped as &amp;.
            string xml = XmlSendResult.ToXmlString(SerializableType.ItemBrandEntity, dt);

            Assert.Contains("<ItemBrand_INFO><Id>01</Id><Name>A&amp;B</Name><CommType>1</CommType></ItemBrand_INFO>", xml);
        }

        [Fact]
        public void BrandListXmlReadsBackAsWritten()
        {
            // An entity list goes through the same template as a table.
            string xml = XmlSendResult.ToXmlString(SerializableType.ItemBrandEntity, new List<ItemBrand> { new ItemBrand { Id = "01", Name = "A<B", CommType = "1" } });

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // Reading the node text through this path gives back "A<B", so '<' was escaped when
            // written.
            Assert.Equal("A<B", doc.SelectSingleNode("/DATA/REP_RESULT/ItemBrand_INFO/Name").InnerText);
        }
    }
}
