using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model.Delivery;

namespace PelmeRa.Dal.Delivery
{
    /// <summary>
    /// 配送差异
    /// </summary>
    public class DeliveryDiffDao : BaseDao
    {
    }
}
