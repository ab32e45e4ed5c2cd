/*
 * Checks whether an operator may use a device by reading the operator's RequireValidateMacAddr
 * value and matching the supplied semicolon-separated MAC list against SysMacAddr rows. The list
 * is tried both as given and in reversed order. ValidateRequireMacAddrByUser calls GetMacAddrCount
 * first and reads ApproveFlag only when exactly one row matches. Both queries use the same
 * two-form, right-trimmed comparison, so they agree on which row is meant. The other methods are
 * counts and listings over SysMacAddr and Operator, run through the inherited Context.
 */
namespace PelmeRa.Dal
{
    using LanteTec.Dal;
    using ZalvoRa.Core;
    using PelmeRa.Model;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    public class SysMacAddrDao : BaseDao
    {
        /// <summary>
        /// Returns 0 when the operator is exempt or the device is known but not approved ('0' is
        /// not the result here), 1 when the device is unknown or no MAC is given, and 2 when the
        /// stored ApproveFlag is "0".
        /// </summary>
        public int ValidateRequireMacAddrByUser(string userId, string macAddr)
        {
            int isValidate = 0;

            string sql = "select RequireValidateMacAddr  from Operator where  Id=@userId";
            SqlParameter[] userParameters = new SqlParameter[] { new SqlParameter("@userId", SqlDbType.NVarChar) };
            userParameters[0].Value = BaseUtil.VarToStr(userId);
            string RequireValidateMacAddr = BaseUtil.VarToStr(Context.GetScalar(sql, userParameters));

            // A missing operator reads back as "" rather than "0", so it still goes through device
            // checking.
            if (RequireValidateMacAddr == "0")//不需要验证MAC地址
            {
                return 0;
            }
            if (string.IsNullOrEmpty(macAddr))
            {
                // Setting this to empty sends a blank MAC to result 1 in the final branch chain.
                RequireValidateMacAddr = "";
            }
            else
            {
                // A MAC with no semicolons yields one segment, so macString_desc equals macAddr
                // and both query parameters carry the same value.
                string[] macString = BaseUtil.VarToStr(macAddr).Split(';');
                string macString_desc = "";
                for (int i = 0; i < macString.Length; i++)
                {
                    // The segments are reversed so a MAC list stored in the opposite order still
                    // matches, e.g. "A;B" also tries "B;A".
                    macString_desc = macString[i] + ";" + macString_desc;
                }
                // Example "A;B;C": the loop builds "A;", then "B;A;", then "C;B;A;". TrimEnd then
                // gives "C;B;A".
                macString_desc = macString_desc.TrimEnd(';');
                // Only exactly one match is accepted; zero or duplicate registrations are treated
                // as an unknown device.
                if (GetMacAddrCount(macAddr, macString_desc) == 1)
                {
                    //设备已存在，验证MAC地址准入性
                    sql = "select ApproveFlag from SysMacAddr  where Rtrim(MacAddr) = @mac or Rtrim(MacAddr) = @macDesc";
                    SqlParameter[] macParameters = new SqlParameter[] { new SqlParameter("@mac", SqlDbType.NVarChar), new SqlParameter("@macDesc", SqlDbType.NVarChar) };
                    macParameters[0].Value = macAddr;
                    macParameters[1].Value = macString_desc;
                    // RTRIM is applied only to the stored column, so a supplied MAC with trailing
                    // spaces does not match here or in GetMacAddrCount.
                    RequireValidateMacAddr = BaseUtil.VarToStr(Context.GetScalar(sql, macParameters));
                }
                else
                {
                    RequireValidateMacAddr = "";
                }
            }
            // Trace: a registered device whose ApproveFlag is "1" falls to the last branch and
            // returns 0. A flag of "0" returns 2, and an empty value returns 1.
            if (RequireValidateMacAddr == null || RequireValidateMacAddr == "")
            {
                isValidate = 1;
            }
            else if (RequireValidateMacAddr == "0")
            {
                isValidate = 2;
            }
            else
            {
                isValidate = 0;
            }
            return isValidate;
        }

        public int GetApprovedMacCount()
        {
            string sql = "select count(1) from SysMacAddr  where ApproveFlag = 1";
            // Only rows whose ApproveFlag equals 1 are counted.
            return BaseUtil.VarToInt(BaseUtil.VarToStr(Context.GetScalar(sql)));
        }

        public int GetWhiteListOperatorCount()
        {
            // Counts operators whose MAC check is off, which is either '0' or an empty value.
            string sql = "select count(1) from Operator o where o.RequireValidateMacAddr='0' or o.RequireValidateMacAddr=''";
            return BaseUtil.VarToInt(BaseUtil.VarToStr(Context.GetScalar(sql)));
        }


        public IDataReader GetAllInfo()
        {
            // Left joins keep rows whose branch or operator is missing and show '-' for those
            // names. The approver name has no ISNULL, so it comes back NULL when no operator
            // matches.
            string sql = @"  select a.FlowId as FlowId,a.OperBranchId as OperBranchId,isnull(b.Name,'-') as BranchName,a.OperId as OperId,isnull(c.Name,'-') as OperName,a.OperDate as OperDate,a.MACAddr as MACAddr,a.ApproveFlag as ApproveFlag,a.ApproveOper as ApproveOper,d.Name as ApproveOperName,a.ApproveDate as ApproveDate  from SysMacAddr a  left join Branch b on b.Id = a.OperBranchId
                   left join Operator c on c.Id = a.OperId
                   left join Operator d on d.Id = a.ApproveOper ";
            return base.Context.GetRecordReader(sql);
        }
        public IDataReader GetOneInfo(string id)
        {
            // Unlike GetMacAddrCount, this compares MACAddr exactly, with no RTRIM and no reversed
            // form.
            string sql = " select * from SysMacAddr where MACAddr=@id ";
            SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@id", SqlDbType.NVarChar) };
            parameterValues[0].Value = id ?? "";

            return base.Context.GetRecordReader(sql, parameterValues);
        }

        public int GetMacAddrCount(string mac, string macAddr_desc)
        {
            // The OR means a row matching both forms, as with a single MAC, is still counted once.
            string sql = "select  count(*) from SysMacAddr  where RTRIM(MacAddr) = @mac or RTRIM(MacAddr) = @macDesc ";
            SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@mac", SqlDbType.NVarChar), new SqlParameter("@macDesc", SqlDbType.NVarChar) };
            parameterValues[0].Value = mac ?? "";
            parameterValues[1].Value = macAddr_desc ?? "";
            return BaseUtil.VarToInt(Context.GetScalar(sql, parameterValues));
        }

        public int GetTotalNotInIds(string ids)
        {
            string sql = "select count(0) from SysMacAddr where ApproveFlag='1'";
            List<SqlParameter> parameterValues = new List<SqlParameter>();
            List<string> names = new List<string>();
            // Example "12,'13', ,14": quotes and spaces are stripped, and the blank part is
            // skipped. This leaves 12, 13 and 14 bound as @id0, @id1 and @id2. Names come from the
            // list count, so skipped parts leave no gaps.
            foreach (string part in BaseUtil.VarToStr(ids).Split(','))
            {
                string id = part.Trim().Trim('\'').Trim();
                if (id.Length == 0)
                {
                    continue;
                }
                string name = "@id" + parameterValues.Count;
                names.Add(name);
                parameterValues.Add(new SqlParameter(name, id));
            }
            // Empty or all-blank input adds no filter and returns the plain approved count.
            if (names.Count > 0)
            {
                // The result is, for example, " and FlowId not in (@id0,@id1,@id2)". Values are
                // passed only as parameters, never inlined.
                sql += " and FlowId not in (" + string.Join(",", names.ToArray()) + ")";
            }
            return BaseUtil.VarToInt(Context.GetScalar(sql, parameterValues.ToArray()));
        }

        public string GetUserValidateType(string userId)
        {
            // This is the same lookup that ValidateRequireMacAddrByUser starts with. The raw value
            // is returned, and a missing operator gives whatever VarToStr makes of a null scalar.
            string sql = "select RequireValidateMacAddr  from Operator where  Id=@userId";
            SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@userId", SqlDbType.NVarChar) };
            parameterValues[0].Value = BaseUtil.VarToStr(userId);
            return BaseUtil.VarToStr(Context.GetScalar(sql, parameterValues));
        }

        public DataTable GetAllMacAddr()
        {
            //sql为你查询的语句
            string sql = "select MacAddr,ApproveFlag from SysMacAddr";
            return DbUtil.ConvertTable(Context.GetRecordReader(sql));
        }

    }

}
