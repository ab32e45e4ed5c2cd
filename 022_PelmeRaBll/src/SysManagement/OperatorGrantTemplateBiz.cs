namespace PelmeRa.Bll.SysManagement {
	using PelmeRa.Model.SysManagement;
	using PelmeRa.Dal.Business;
	using PelmeRa.Dal.Vip;
	using PelmeRa.Dal.HrMgr;
	using PelmeRa.Dal.SysManagement;
	using PelmeRa.Dal;
	using LanteTec.Bll;
	using PelmeRa.Model;
	using PelmeRa.NHbm;
	using PelmeRa.Bll.HrMgr;

    /// <summary>
    /// 操作员权限模板业务逻辑
    /// </summary>
	public class  OperatorGrantTemplateBiz : EntityBiz<OperatorGrantTemplateBiz, PelmeRa.Model.OperatorGrantTemplate> { }
}
