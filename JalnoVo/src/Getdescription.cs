/*
 * Turns enum values into their description text and maps fixed text labels back to eSellway
 * values.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace JalnoVo
{
    public static class Getdescription
    {
        /// <summary>
        /// 取得枚举类的描述属性值
        /// </summary>
        /// <param name="en"></param>
        /// <returns></returns>
        public static string description(this Enum en)
        {
            Type type = en.GetType();
            // The member is looked up by its ToString name. A value with no single named member
            // gives digits or a comma list, GetMember finds nothing, and the method falls back to
            // ToString.
            MemberInfo[] memInfo = type.GetMember(en.ToString());
            if (null != memInfo && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(false);

                if (null != attrs && attrs.Length > 0)
                {
                    // Only the first attribute is read, and it is cast to DescriptionAttribute, so
                    // a described member's first attribute has to be its description.
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }
            return en.ToString();
        }

        public static eSellway GetESellway(string desc)
        {
            // A is returned for null and for any text outside the seven exact matches below. Those
            // tests compare the same input against different strings, so at most one of them
            // replaces A.
            eSellway eWay = eSellway.A;

            if (desc == "退货")
                eWay = eSellway.B;

            if (desc == "赠送")
                eWay = eSellway.C;

            if (desc == "找零")
                eWay = eSellway.D;

            if (desc == "托收")
                eWay = eSellway.E;

            if (desc == "退订金")
                eWay = eSellway.F;

            if (desc == "充值")
                eWay = eSellway.G;

            if (desc == "反充")
                eWay = eSellway.H;

            return eWay;
        }
    }
}
