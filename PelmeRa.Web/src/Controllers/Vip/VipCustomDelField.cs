/*
 * A serializable result holder with a boolean data flag, a code, two message strings and an IsOk
 * flag, all settable properties.
 */
using System;

namespace PelmeRa.Web.Controllers.Vip
{
    [Serializable]
    public class VipCustomDelField
    {
        public bool data { get; set; }

        public string code { get; set; }

        public string msg { get; set; }

        public string errmsg { get; set; }

        public bool IsOk { get; set; }
    }
}
