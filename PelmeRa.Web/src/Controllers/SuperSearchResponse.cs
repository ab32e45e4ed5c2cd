/*
 * Holds the search hits, and the constructor starts the list empty so callers can add at once.
 */
using System.Collections.Generic;
using System.Web;

namespace PelmeRa.Web.Controllers
{
    public class SuperSearchResponse
    {
        public SuperSearchResponse()
        {
            Data = new List<SuperSearchItemModel>();
        }
        public List<SuperSearchItemModel> Data { get; set; }
    }
}
