/*
 * One search hit: id, "[id]name" display text, encrypted key, target page URL, and a type of
 * "Sheet" or "Item".
 */
using System;
using System.Web;

namespace PelmeRa.Web.Controllers
{
    public class SuperSearchItemModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Key { get; set; }
        public string Url { get; set; }
        public string Type { get; set; }
    }
}
