/*
 * Talks to the SQL Server customer database for the licence checks. It reads and decodes the
 * licence rows and reads server facts: the clock, names, version, and the volume serial and MAC of
 * the server machine. It also counts used licence seats and writes two settings. Each method that
 * queries opens its own connection and closes it before returning, so only the connection string
 * and the static IsOftenGetSn flag persist. AuthListAnalysis builds one of these from the same
 * string and calls its internal methods, and two methods here build an AuthListAnalysis over a
 * freshly read list.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using TellaVan.Model;

namespace BelneFen
{
    /// <summary>
    /// 数据库服务器侦测：读取客户数据库中的授权列表（dbo.SysSoftWareAuth）与数据库服务器自身的信息。
    /// Licence values are read only through TellaVan.Model.DecryUtil, and none is written here.
    /// </summary>
    public class DbSrvSpy
    {
        /// <summary>
        /// SysLocalSoftAuth 中"下次必须联网验证"一项的名称与简称
        /// </summary>
        private const string OnlineValidationRequiredName = "Local_OnlineValidationIsRequiredOnNextTime";
        /// <summary>
        /// Used only when SetOnlineValidationIsRequiredOnNextTime has to insert the row.
        /// </summary>
        private const string OnlineValidationRequiredShortName = "L_OVRONT";

        private readonly string connString;

        public DbSrvSpy(string connString)
        {
            this.connString = connString;
        }

        /// <summary>
        /// 默认连接串：程序配置 appSettings 的 ConnectionString
        /// </summary>
        public static string DefaultConnString
        {
            // Null when the key is missing from appSettings.
            get { return ConfigurationManager.AppSettings["ConnectionString"]; }
        }

        /// <summary>
        /// 频繁获取SN。The auth list is read from the database on every call, so no cache waits on it.
        /// </summary>
        public static bool IsOftenGetSn { get; set; }

        /// <summary>
        /// 客户库中的授权列表：简称 → 经 DecryUtil 读出的值
        /// </summary>
        public Dictionary<string, string> GetAuthListOnClientDb()
        {
            Dictionary<string, string> authList = new Dictionary<string, string>();
            using (SqlConnection conn = new SqlConnection(connString))
            using (SqlCommand cmd = new SqlCommand("select ShortName,Value,EncryKey,EncryIndex from dbo.SysSoftWareAuth", conn))
            {
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // A null EncryIndex is treated as 0.
                        int encryIndex = reader["EncryIndex"] == DBNull.Value ? 0 : Convert.ToInt32(reader["EncryIndex"]);
                        // Keys are trimmed, so padded char columns still match lookups such as
                        // "CI". If two rows share a short name, the later row read wins.
                        authList[Convert.ToString(reader["ShortName"]).Trim()] =
                            DecryUtil.DecryString(Convert.ToString(reader["Value"]), Convert.ToString(reader["EncryKey"]), encryIndex);
                    }
                }
            }
            return authList;
        }

        public string GetCustIdInSysSoftWareAuth()
        {
            // The whole list is read and decoded to return this one entry; a missing entry gives
            // the NotFoundEntry marker.
            return new AuthListAnalysis(connString, GetAuthListOnClientDb()).GetCustIdInSysSoftWareAuth();
        }

        /// <summary>
        /// 客户是否已提交注册基本信息（客户名称、联系人、联系电话）
        /// </summary>
        public bool ValidateCustHasRegBasicInfo(ref string errMsg, DateTime? regExpireDate)
        {
            AuthListAnalysis analysis = new AuthListAnalysis(connString, GetAuthListOnClientDb());
            // All three entries must be present and non-empty. When they are, errMsg is left as
            // the caller passed it.
            if (AuthListAnalysis.IsRead(analysis.GetCustName()) && AuthListAnalysis.IsRead(analysis.GetValidationContaterName())
                && AuthListAnalysis.IsRead(analysis.GetValidationContaterMobileNum()))
            {
                return true;
            }
            // The message names the deadline when one is given, formatted without the time.
            errMsg = regExpireDate.HasValue
                ? string.Format("请在（{0}）之前提交注册信息，请联系科脉或软件服务商。", regExpireDate.Value.ToString("yyyy-MM-dd"))
                : "尚未提交注册信息，请联系科脉或软件服务商。";
            return false;
        }

        /// <summary>
        /// 数据库服务器信息：实例、库名、数据文件所在盘的卷序列号、网卡MAC、机器名、版本。
        /// The volume serial and MAC come from the server's own commands (xp_cmdshell); what they
        /// don't print stays empty.
        /// </summary>
        public DbSrvInfo GetDbSrvInfoOnClientDb()
        {
            using (SqlConnection conn = new SqlConnection(connString))
            {
                conn.Open();
                string instanceName, dbName, dbSrvName, dbVersion, dataFile;
                // Returns one row: the instance name (empty for a default instance), the database
                // name, the machine name, the version and the path of the first data file. The
                // data file tells which drive to ask about.
                using (SqlCommand cmd = new SqlCommand(@"select isnull(cast(serverproperty('InstanceName') as nvarchar(128)),''), db_name(),
                    cast(serverproperty('MachineName') as nvarchar(128)), cast(serverproperty('ProductVersion') as nvarchar(128)),
                    (select top 1 physical_name from sys.database_files where type = 0)", conn))
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    reader.Read();
                    instanceName = Convert.ToString(reader[0]);
                    dbName = Convert.ToString(reader[1]);
                    dbSrvName = Convert.ToString(reader[2]);
                    dbVersion = Convert.ToString(reader[3]);
                    dataFile = Convert.ToString(reader[4]);
                }
                // Only a path that starts with a drive letter gives a volume; for a share path,
                // for example, the hard-disk code stays empty. For D:\data\x.mdf the command is
                // "vol D:", and the first XXXX-XXXX form in its output is taken.
                string hardDiskCode = Regex.IsMatch(dataFile, "^[A-Za-z]:")
                    ? FindInCmdOutput(conn, "vol " + dataFile.Substring(0, 2), @"\b[0-9A-F]{4}-[0-9A-F]{4}\b")
                    : "";
                // The first MAC printed is taken, so the result depends on the order in which
                // getmac lists the adapters.
                string macCode = FindInCmdOutput(conn, "getmac /nh /fo csv", @"\b[0-9A-F]{2}(-[0-9A-F]{2}){5}\b");
                return new DbSrvInfo(instanceName, dbName, hardDiskCode, macCode, dbSrvName, dbVersion);
            }
        }

        /// <summary>
        /// 由授权平台的SN写入授权列表。Each value must be enciphered with the SN's key; this build holds
        /// no licence cipher (see DecryUtil), so the list is never written.
        /// </summary>
        public void SetSysSoftwareAuthListFromSn(SN sn, bool isOnline)
        {
            // Always throws, so callers can't refresh the list this way.
            throw new NotSupportedException("授权写入不可用");
        }

        /// <summary>
        /// 客户名称写入系统设置 System_Customer_Name
        /// </summary>
        public void SetCustNameInSetting(string custName)
        {
            // Only updates: with no System_Customer_Name row, nothing is written and no error is
            // raised.
            Execute("update SysSetting set Value=@value where Id='System_Customer_Name'", new SqlParameter("@value", custName ?? ""));
        }

        /// <summary>
        /// 下次登录是否必须联网验证："1" 是
        /// </summary>
        public string GetOnlineValidationIsRequiredOnNextTime()
        {
            // No row, or a null value, comes back as an empty string.
            return Convert.ToString(GetScalar("select Value from SysLocalSoftAuth where Name=@name",
                new SqlParameter("@name", OnlineValidationRequiredName)));
        }

        public void SetOnlineValidationIsRequiredOnNextTime(bool isRequired)
        {
            // Update and insert run in one batch, so the row is created on first use. The value is
            // stored with an empty EncryKey and an EncryIndex of 0.
            Execute(@"update SysLocalSoftAuth set Value=@value where Name=@name
                if @@ROWCOUNT = 0 insert into SysLocalSoftAuth(Name,ShortName,Value,EncryKey,EncryIndex) values(@name,@shortName,@value,'',0)",
                new SqlParameter("@name", OnlineValidationRequiredName), new SqlParameter("@shortName", OnlineValidationRequiredShortName),
                new SqlParameter("@value", isRequired ? "1" : "0"));
        }

        internal DateTime GetDbSrvDateTime()
        {
            // The server's clock is used, not the client's, so the expiry and rollback checks
            // follow the server time.
            return Convert.ToDateTime(GetScalar("select getdate()"));
        }

        internal string GetCustNameInSetting()
        {
            return Convert.ToString(GetScalar("select Value from SysSetting where Id='System_Customer_Name'"));
        }

        /// <summary>
        /// 已用授权数：已审核的MAC地址与免MAC验证的操作员；正在保存的一项（flowId 的MAC地址、operId 的操作员）尚未计入时加一
        /// </summary>
        internal int GetUsedAuthCount(int flowId, string operId)
        {
            // Example: 3 approved MACs, 2 operators exempt from MAC checks, flowId 5 not yet
            // approved and an empty operId give 3 + 2 + 1 + 0 = 6. A flowId of 0 or less, or an
            // operator already counted, adds nothing.
            return Convert.ToInt32(GetScalar(@"select (select count(1) from SysMacAddr where ApproveFlag = 1)
                + (select count(1) from Operator o where o.RequireValidateMacAddr='0' or o.RequireValidateMacAddr='')
                + case when @flowId > 0 and not exists(select 1 from SysMacAddr where FlowId=@flowId and ApproveFlag = 1) then 1 else 0 end
                + case when @operId <> '' and not exists(select 1 from Operator where Id=@operId and (RequireValidateMacAddr='0' or RequireValidateMacAddr='')) then 1 else 0 end",
                new SqlParameter("@flowId", flowId), new SqlParameter("@operId", operId ?? "")));
        }

        private static string FindInCmdOutput(SqlConnection conn, string command, string pattern)
        {
            // xp_cmdshell runs the command on the database server's machine and returns each
            // output line as a row, with null for blank lines. The first line that matches the
            // pattern wins.
            using (SqlCommand cmd = new SqlCommand("exec master.dbo.xp_cmdshell @cmd", conn))
            {
                cmd.Parameters.AddWithValue("@cmd", command);
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Match match = Regex.Match(Convert.ToString(reader[0]), pattern, RegexOptions.IgnoreCase);
                        if (match.Success)
                        {
                            // Matching ignores case, and the result is upper-cased so the value
                            // always has one form.
                            return match.Value.ToUpper();
                        }
                    }
                }
            }
            // No match, including a command that prints nothing useful, gives an empty string.
            return "";
        }

        /// <summary>
        /// Each call uses a new connection, closed on return. ExecuteScalar gives null when the
        /// query returns no row.
        /// </summary>
        private object GetScalar(string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(connString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        private void Execute(string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(connString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
