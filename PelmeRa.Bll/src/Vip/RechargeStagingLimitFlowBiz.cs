/*
 * Declares the business class for staging-limit flow records; all behaviour comes from the generic
 * entity base.
 */
using PelmeRa.Bll;
using PelmeRa.Model.Vip;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Dal.Vip;

namespace PelmeRa.Bll.Vip
{
	public class RechargeStagingLimitFlowBiz : EntityBiz <RechargeStagingLimitFlowBiz,RechargeStagingLimitFlow>
	{
	}
}
