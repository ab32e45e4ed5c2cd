/*
 * Exposes the inherited entity operations for voucher sheet types and adds no logic of its own.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Model;
using LanteTec.Bll;
using LanteTec.Dal;
using PelmeRa.Dal;
using PelmeRa.Dal.Account;
using PelmeRa.Model.Account;

namespace PelmeRa.Bll.Account
{
    public class VoucherSheetTypeBiz: EntityBiz<VoucherSheetTypeBiz, VoucherSheetType>
    {

    }
}
