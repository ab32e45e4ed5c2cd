/*
 * Simple view model holding an id and a name, each stored in a private field without checks.
 */
using System.Web;

namespace PelmeRa.Web.Models
{
    public class testViewModel
    {
        private string id;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
