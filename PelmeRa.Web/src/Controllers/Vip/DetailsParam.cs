/*
 * Request body that carries a list of id strings and a type string.
 */
using System.Collections.Generic;

namespace PelmeRa.Web.Controllers.Vip
{
    public class DetailsParam
    {
        public List<string> Ids { get; set; }
        public string Type { get; set; }
    }
}
