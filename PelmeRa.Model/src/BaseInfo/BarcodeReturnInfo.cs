using System.Xml.Serialization;

namespace PelmeRa.Model.BaseInfo
{
    /// <summary>
    /// Serialized through XmlSerializer with the root element named Item. Each property maps to a
    /// child element of the same name, so renaming a property changes the XML it reads and writes.
    /// </summary>
    [XmlRoot(ElementName = "Item")]
    public class BarcodeReturnInfo
    {
        /// <summary>
        /// 国际条码
        /// </summary>
        public string Barcode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 单位编码
        /// </summary>
        public string UnitId { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string Spec { get; set; }
        /// <summary>
        /// 产地
        /// </summary>
        public string ProductPlace { get; set; }
        /// <summary>
        /// 制造商
        /// </summary>
        public string Manufacturer { get; set; }
    }

}
