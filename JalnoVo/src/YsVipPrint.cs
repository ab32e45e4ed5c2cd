/*
 * PrintInfo holds a print count and an ordered list of string key/value pairs in printData.
 */
using System;
using System.Collections.Generic;

namespace JalnoVo
{
    [Serializable]
    public class PrintInfo
    {
        public int printCount { get; set; }

        public List<PrintInfoDetail> printData { get; set; }
    }

    [Serializable]
    public class PrintInfoDetail
    {
        public string key { get; set; }
        public string value { get; set; }
    }
}
