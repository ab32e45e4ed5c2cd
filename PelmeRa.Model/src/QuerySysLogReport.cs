using System;

namespace PelmeRa.Model
{
    /// <summary>
    /// 系统日志查询
    /// </summary>
    public class QuerySysLogReport
    {
        // 报表编号
        public string RptId { get; set; }
       
        // 操作员ID
        public string OperId { get; set; }

        // 操作员机构
        public string OperBranchId { get; set; }

        // 操作员超级权限标识
        public string OperSuperGrantFlag { get; set; }

        // 起始日期
        public string BeginDate { get; set; }
       
        // 截止日期
        public string EndDate { get; set; }

        // 机构
        public string BranchId { get; set; }

        // 类型
        public string Type { get; set; }

        // 功能名称
        public string FuncName { get; set; }

        // 操作IP
        public string IPaddress { get; set; }

        // 描述
        public string Desc { get; set; }

        // 报表类型
        public string ReportType { get; set; }

        // 当前页
        public int CurrentPage { get; set; }

        // 每页记录数
        public int PageSize { get; set; }

        // 总记录数
        public int TotalSize { get; set; }
    }
}
