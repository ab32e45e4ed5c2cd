/*
 * Is bound through its attribute to Get_Auto_GradeItemBarcode and also has a ProcName string
 * alongside Barcode and NewBarcode, all null until set.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    [Proc("Get_Auto_GradeItemBarcode")]
    public class GradeItemBarcode : StoredProc
    {
        /// <summary>
        /// 存储过程名称
        /// </summary>
        public string ProcName;
        /// <summary>
        /// 条码编码(目前分级商品会使用)
        /// </summary>
        public string Barcode;
        /// <summary>
        /// 条码编码
        /// </summary>
        public string NewBarcode;
    }
}
