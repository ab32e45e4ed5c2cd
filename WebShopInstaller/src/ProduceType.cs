/*
 * Plain data holder describing a product type: five read/write properties over private fields,
 * with no validation or logic. Instances are created empty and filled through the setters.
 */
namespace WebShopInstaller
{
    /// <summary>
    /// 产品类型
    /// </summary>
    public class ProduceType
    {
        public ProduceType()
        {
        }

        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string SqlType
        {
            get { return this.sqltype; }
            set { this.sqltype = value; }
        }

        public string TypeValue
        {
            get { return this.typevalue; }
            set { this.typevalue = value; }
        }

        /// <summary>
        /// 版本简称。例如KM、KMPos、KMP5。
        /// </summary>
        public string VersionAbbreviation
        {
            get { return this.versionAbbreviation; }
            set { this.versionAbbreviation = value; }
        }

        /// <summary>
        /// Backing fields keep their defaults, 0 for id and null for the strings, until the
        /// matching setter runs.
        /// </summary>
        private int id;
        private string name;
        private string sqltype;
        private string typevalue;
        private string versionAbbreviation;
    }
}
