/*
 * A data-access class that relies entirely on what BaseDao provides.
 */
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Purchase
{
    public class ReceivingCostAdjustDao : BaseDao
    {
    }
}
