/*
 * Edits the IC card initialisation settings, which are the card password and the radio frequency
 * card sector, stored as system settings. Saving encrypts the password with StreamUtil, and
 * loading decrypts it with the same key string, so both methods must change together. Loading also
 * reads a third flag that saving never writes.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System.Net.Http;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Vip
{
	public class InitICCardController : ListPageController
	{
		public class InitICCardModel
		{
			public string Password
			{
				get;
				set;
			}

			public int Vip_DischargeCard_Area
			{
				get;
				set;
			}

			public string ICCardKmFlag
			{
				get;
				set;
			}
		}

		protected override string GetFuncId()
		{
			return "0622";
		}

		[HttpPost]
		public object SaveInitICCard(InitICCardController.InitICCardModel entity)
		{
			ObjResult objResult = new ObjResult();
			objResult.Status = 1;
			objResult.Msg = "";
			// One SysSetting object is reused, so each SaveSet call sends the Id, Name and Value
			// assigned just before it, and the second setting's fields must be set only after the
			// first save.
			SysSetting sysSetting = new SysSetting();
			sysSetting.Id = "Vip_ICCard_InitPassword";
			sysSetting.Name = "初始化IC密码";
			sysSetting.Value = StreamUtil.Encrypt(entity.Password, "12345679");
			SysSettingBiz.Proxy.SaveSet(sysSetting);
			sysSetting.Id = "Vip_DischargeCard_Area";
			sysSetting.Name = "射频卡使用扇区";
			sysSetting.Value = BaseUtil.VarToStr(entity.Vip_DischargeCard_Area);
			SysSettingBiz.Proxy.SaveSet(sysSetting);
			Share.Log("客户库密码及扇区", "修改客户库密码及扇区成功");
			// Status is fixed at 1 and returned under success.
			return new
			{
				success = objResult
			};
		}

		[HttpGet]
		public object GetLoadData()
		{
			// All three settings are read for the current user's organ number.
			SysSetting sysSetting = SysSettingBiz.Proxy.LoadByKey("Vip_ICCard_InitPassword", base.user.OrganNo);
			SysSetting sysSetting2 = SysSettingBiz.Proxy.LoadByKey("Vip_DischargeCard_Area", base.user.OrganNo);
			SysSetting sysSetting3 = SysSettingBiz.Proxy.LoadByKey("Retail_ICCard_QuanerelProduct_Flag", base.user.OrganNo);
			InitICCardController.InitICCardModel initICCardModel = new InitICCardController.InitICCardModel();
			this.Power = base.GetLoadPower();
			// A missing setting or an empty value gives an empty password instead of being
			// decrypted.
			if (sysSetting != null && sysSetting.Value != "")
			{
				string password = StreamUtil.Decrypt(BaseUtil.VarToStr(sysSetting.Value), "12345679");
				initICCardModel.Password = password;
			}
			else
			{
				initICCardModel.Password = "";
			}
			// Without the sector setting the area stays at 0, and without the flag setting
			// ICCardKmFlag stays null.
			if (sysSetting2 != null)
			{
				initICCardModel.Vip_DischargeCard_Area = BaseUtil.VarToInt(sysSetting2.Value);
			}
			if (sysSetting3 != null)
			{
				initICCardModel.ICCardKmFlag = BaseUtil.VarToStr(sysSetting3.Value);
			}
			// The model is returned when the password or sector setting exists; the flag setting
			// alone yields an empty success string, and the load power is returned in both cases.
			if (sysSetting != null || sysSetting2 != null)
			{
				return new
				{
					success = initICCardModel,
					power = this.Power
				};
			}
			return new
			{
				success = "",
				power = this.Power
			};
		}
	}
}
