/*
 * Shapes the reply of an online version-type lookup. It has a list of id/name pairs plus code,
 * messages, extra info and an IsOk flag. VersionType has the same two properties as
 * VersionTypeModel but no Serializable attribute.
 */
using System.Collections.Generic;
namespace PelmeRa.Model
{
    /// <summary>
    /// 线上版本类型返回类
    /// </summary>
    [System.SerializableAttribute()]
    public class OnLineVersionTypeModel
    {
        public List<VersionTypeModel> data { get; set; }
        public string extInfo { get; set; }
        public string code{get;set;}
        public string msg { get; set; }
        public string errmsg { get; set; }
        /// <summary>
        /// IsOk is a separate bool from code, so the two can be read independently.
        /// </summary>
        public bool IsOk { get; set; }
    }
     [System.SerializableAttribute()]
    public class VersionTypeModel
    {
        public string VersionId { get; set; }
        public string VersionName { get; set; }
    }
    public class VersionType
    {
        public string VersionId { get; set; }
        public string VersionName { get; set; }
    }
}
