/*
 * A data-access class that declares no members beyond what BaseDao provides.
 */
using System.Data.SqlClient;

using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Promotion
{
    public class GiftCertificateDao : BaseDao
    {
    }
}
