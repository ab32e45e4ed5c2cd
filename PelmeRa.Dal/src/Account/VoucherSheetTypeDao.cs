/*
 * Declares VoucherSheetTypeDao, a BaseDao subclass with no members of its own.
 */
using System.Data.SqlClient;
using ZalvoRa.Core;
using LanteTec.Dal;
using PelmeRa.Model;


namespace PelmeRa.Dal.Account
{
    public  class VoucherSheetTypeDao:BaseDao
    {
    }
}
