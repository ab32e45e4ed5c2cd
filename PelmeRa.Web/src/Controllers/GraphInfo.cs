/*
 * Chart data shapes: Series holds a named list of decimal values, Series2 one named value, and
 * GraphInfo wraps a single Series.
 */
using System.Collections.Generic;

namespace PelmeRa.Web.Controllers
{
    public class GraphInfo
    {
        public Series series { get; set; }
    }

    public class Series
    {
        public string name { get; set; }

        public List<decimal> data { get; set; }
    }

    public class Series2
    {
        public string name { get; set; }

        public decimal data { get; set; }
    }
}
