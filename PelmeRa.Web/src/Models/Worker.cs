/*
 * Plain model of a worker with name, work and sex strings; each property only reads or writes its
 * private field, with no validation.
 */
using System.Web;

namespace PelmeRa.Web.Models
{
    public class Worker
    {
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string work;

        public string Work
        {
            get { return work; }
            set { work = value; }
        }
        private string sex;

        public string Sex
        {
            get { return sex; }
            set { sex = value; }
        }
    }
}
