/*
 * Plain request object with five string properties for saving a POS MAC address together with
 * operator, branch and key; it carries no serialization attributes.
 */
using System.Xml.Serialization;

namespace ElleRio.Api
{
    /// <summary>
    /// 添加(保存)POS机MAC地址
    /// </summary>
    public class AddMacAddReqRequest
    {
        public string MacAddress { get; set; }      //MAC地址
        public string OperId { get; set; }          //操作员ID
        public string BranchId { get; set; }        //分店ID
        public string BranchName { get; set; }      //分店名称
        public string Key { get; set; }             //POS机时锁的Key
    }
}
