using System;

namespace PelmeRa.Web.Classes.Auth.GlobalAuthAsset
{
    /// <summary>
    /// 城市平台批量授权 (city-platform batch licences). The count of expired batch licences is
    /// part of the licence data, which this build can't read (it holds no licence key or
    /// cipher), so the count is refused, as the other local licence records are (see Sql); the
    /// licence check stays in force.
    /// </summary>
    public class LocalBatchAuth
    {
        public string GetExpireBatchAuthCount()
        {
            throw new NotSupportedException("城市平台批量授权不可用");
        }
    }
}
