/*
 * Maps the device-type code from a request to a concrete operator. Constructing any operator runs
 * the BaseCardOperator constructor, which loads that operator's vendor library, so a missing
 * library file surfaces here as an exception.
 */
using LocalService.Service.ICCard.HCE300;
using LocalService.Service.ICCard.MHICFunc;
using LocalService.Service.ICCard.MTICFunc;
using LocalService.Service.ICCard.YLE280;
using System;

namespace LocalService.Service.ICCard
{
    public class CardOperatorFactory
    {
        public static BaseCardOperator Create(string type)
        {
            BaseCardOperator operatorCard = null;
            switch (type)
            {
                // Codes "1" and "4" both produce MT_Operator.
                case "1":
                case "4": //mt380
                    operatorCard = new MT_Operator();
                    break;
                case "2": //mh380a
                    operatorCard = new MH_Operator();
                    break;
                case "3": //读卡器
                    operatorCard = new MH_RDEB_Operator();
                    break;
                case "5"://易联280
                    operatorCard = new YLE280_M1_Operator();
                    break;
                case "6": //RF_U010 
                    operatorCard = new MH_RF_U010_Operator();
                    break;
                case "7": //HCE300
                    operatorCard = new HCE300_Operator();
                    break;
                // Any other code throws ArgumentException. The controller's CheckRequest accepts
                // the same seven codes, "1" to "7".
                default:
                    throw new ArgumentException();
            }
            return operatorCard;
        }
    }
}
