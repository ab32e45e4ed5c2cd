/*
 * Maps system log rows, newest FlowId first. It joins the branch name on b, the operator name on c
 * and the log type name through the LogType lookup on d. FuncUsingStat is a separate, unkeyed pair
 * of function name and use count.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model.SysManagement
{
    /// <summary>
    /// 系统日志
    /// </summary>
    [Table("SysLog")]
    [Desc("系统日志")]
    [JoinTables(" left join Branch b on a.BranchId=b.Id\r\n                   left join Operator c on c.Id=a.OperId\r\n                   left join Dict:LogType d on d.Id = a.LogType")]
    [OrderBy(" a.FlowId desc ")]
    public class SysLog : Entity
    {

        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("机构代码")]
        public String BranchId { get; set; }

        [Desc("机构名称")]
        [Derive("b.Name")]
        public String BranchName { get; set; }

        [Desc("类型")]
        public String LogType { get; set; }

        [Desc("类型")]
        [Derive("d.Name")]
        public String TypeName { get; set; }

        [Desc("操作员")]
        public String OperId { get; set; }

        [Desc("操作人")]
        [Derive("c.Name")]
        public string OperName { get; set; }


        /// <summary>
        /// OperDate is held as a string rather than a DateTime, so callers parse it before
        /// comparing dates.
        /// </summary>
        [Desc("操作日期")]
        public String OperDate { get; set; }

        [Desc("IP地址")]
        public String LoginIp { get; set; }

        [Desc("功能模块")]
        public String FuncName { get; set; }

        [Desc("操作记录")]
        public String Description { get; set; }


    }


    public class FuncUsingStat
    {
        public String FuncName { get; set; }
        public int UseCount { get; set; }
    }


}
