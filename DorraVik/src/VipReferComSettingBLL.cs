/*
 * Computes the points credited to a member's chain of introducers. It uses the referral settings
 * from List() and the Vip_Integral_Divide_Calc switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalnoVo;
using MiraRen;
namespace DorraVik
{
    public class VipReferComSettingBLL
    {
        public List<VipReferComSetting> List()
        {
            VipReferComSettingDao dao = new VipReferComSettingDao();
            return dao.List();
        }
        /// <summary>
        /// 会员规则积分
        /// </summary>
        /// <param name="integral">最终积分多少</param>
        /// <returns></returns>
        public double IntroducerIntegreal(string introducerId,double integral)
        {
            // Only a value of exactly 1 turns the split on, and any other value returns 0.
            var isIntegralDivideOpen = new SysSettingBLL().Load("Vip_Integral_Divide_Calc").Value == "1";
            if (isIntegralDivideOpen)
            {
                double introducerIntegral = 0.0;
                List<VipReferComSetting> settings = List();
                if (settings.Count() > 0)
                {
                    double refer = settings.Max(x => x.ReferSeries);
                    List<Vip> vips = new VipBLL().GetAllIntroducers(refer, introducerId);
                    // Level i pairs the i-th introducer with the i-th setting, so the settings
                    // list must be in level order. Only introducers with status 2 or 4 earn
                    // points. Example: integral 100 with rates 10 and 5 and both introducers
                    // eligible gives 10 + 5 = 15.
                    for (int i = 0; i < refer; i++)
                    {
                        if (i >= vips.Count())
                            break;
                        if (vips[i].Status == "2" || vips[i].Status == "4")
                        {
                            introducerIntegral = introducerIntegral + integral * (settings[i].IntegralComRate / 100.0);
                        }
                    }
                    return introducerIntegral;
                }
            }
            return 0.0;
        }
    }
}
