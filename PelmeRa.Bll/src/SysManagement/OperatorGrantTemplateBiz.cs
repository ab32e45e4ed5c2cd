namespace PelmeRa.Bll.SysManagement {
	using PelmeRa.Model.SysManagement;
	using PelmeRa.Dal.Vip;
	using PelmeRa.Dal.SysManagement;
	using PelmeRa.Dal;
	using LanteTec.Bll;
	using PelmeRa.Model;

    /// <summary>
    /// 操作员权限模板业务逻辑
    /// </summary>
	public class  OperatorGrantTemplateBiz : EntityBiz<OperatorGrantTemplateBiz, PelmeRa.Model.OperatorGrantTemplate> { }
}
