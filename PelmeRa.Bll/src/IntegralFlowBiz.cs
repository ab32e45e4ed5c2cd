using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Bll;

namespace PelmeRa.Bll {
	/// <summary>
	///积分明细数据操作类
	/// </summary>
	public class IntegralFlowBiz: EntityBiz<IntegralFlowBiz, IntegralFlow> {
	

	}
}
