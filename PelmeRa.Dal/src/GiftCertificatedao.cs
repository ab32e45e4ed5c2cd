/*
 * Updates and deletes gift certificate rows in bulk from a comma-separated key list, and looks up
 * a role's grant for a function. Each bulk method builds its SQL text. AddKeyParameters then turns
 * the keys into numbered parameters in the same list, and its placeholders are spliced into the IN
 * clause before Context.Execute runs the statement. Dispensing moves rows from status '0' to '1'.
 * Destroying sets '9' whatever the current status. Deleting removes the rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PelmeRa.Model;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;

namespace PelmeRa.Dal
{
    public partial class GiftCertificateDao : BaseDao
    {
        /// <summary>
        /// 购物卡批量发行
        /// </summary>
        public void DispenseListD(string keys, string operId, string operBranchId)
        {
            StringBuilder strsql = new StringBuilder();
            strsql.Append(" UPDATE  GiftCertificate ");
            strsql.Append(" set  Status = '1' ");
            strsql.Append(" ,  DispenseOper = @DispenseOper");
            strsql.Append(" ,  DispenseDate = GetDate()");
            strsql.Append(" ,  DispenseBranchId = @DispenseBranchId");
            // The operator and branch parameters go into the list first; AddKeyParameters appends
            // the key parameters after them.
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                new SqlParameter("@DispenseOper", operId ?? string.Empty),
                new SqlParameter("@DispenseBranchId", operBranchId ?? string.Empty)
            };
            // The Status = '0' filter means rows already dispensed or destroyed are left
            // untouched.
            strsql.Append(" where   Id in (" + AddKeyParameters(keys, parameters) + ")  and  Status = '0' ");
            Context.Execute(strsql.ToString(), parameters.ToArray());
        }

        /// <summary>
        /// Adds one parameter per key to the caller's list and returns the comma-joined parameter
        /// names. Only these names, never key text, reach the SQL.
        /// </summary>
        private static string AddKeyParameters(string keys, List<SqlParameter> parameters)
        {
            List<string> names = new List<string>();
            foreach (string part in (keys ?? string.Empty).Split(','))
            {
                string key = part.Trim();
                // A key wrapped in single quotes is unwrapped and doubled quotes are collapsed, so
                // 'A''B' becomes A'B. A bare '' becomes an empty-string key and is still added.
                if (key.Length >= 2 && key[0] == '\'' && key[key.Length - 1] == '\'')
                {
                    key = key.Substring(1, key.Length - 2).Replace("''", "'");
                }
                else if (key.Length == 0)
                {
                    // Blank unquoted entries, as from "a,,b" or a null list, are skipped and do
                    // not use up a parameter number.
                    continue;
                }
                // Numbering follows the count of keys added so far. For "'x', ,y" this gives @Key0
                // = x and @Key1 = y.
                string name = "@Key" + names.Count;
                names.Add(name);
                parameters.Add(new SqlParameter(name, key));
            }
            return string.Join(",", names.ToArray());
        }
        /// <summary>
        /// 批量破坏
        /// </summary>
        public void DestroyListD(string keys)
        {
            StringBuilder strsql = new StringBuilder();
            strsql.Append(" UPDATE  GiftCertificate ");
            // There is no status filter here, so any listed certificate, dispensed or not, is
            // marked '9'.
            strsql.Append(" set  Status = '9' ");
            List<SqlParameter> parameters = new List<SqlParameter>();
            strsql.Append(" where   Id in (" + AddKeyParameters(keys, parameters) + ") ");
            Context.Execute(strsql.ToString(), parameters.ToArray());
        }
        /// <summary>
        /// 批量删除
        /// </summary>
        public void DeleteListD(string keys)
        {
            StringBuilder strsql = new StringBuilder();
            strsql.Append(" delete  GiftCertificate ");
          
            List<SqlParameter> parameters = new List<SqlParameter>();
            strsql.Append(" where   Id in (" + AddKeyParameters(keys, parameters) + ") ");
            Context.Execute(strsql.ToString(), parameters.ToArray());
        }
        /// <summary>
        /// [查询此功能角色是否有权限]
        /// </summary>
        public string GetFuncRight(string funcId, string userId)
        {
            StringBuilder strsql = new StringBuilder();
            strsql.Append(" select a.FuncGrant from RoleFuncGrant a  ");
            strsql.Append(" left join  RoleOperRelation b on");
            strsql.Append(" a.RoleId=b.RoleId ");
            // The condition on b.OperId in WHERE drops the rows the left join would keep for roles
            // the operator lacks.
            strsql.Append(" where  a.funcid=@FuncId and b.OperId=@OperId");
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@FuncId", funcId ?? string.Empty),
                new SqlParameter("@OperId", userId ?? string.Empty)
            };
            // If several of the operator's roles grant the function, more than one row matches,
            // and the scalar read yields a single FuncGrant.
            return BaseUtil.VarToStr(Context.GetScalar(strsql.ToString(), parameters));
        }
    }
}
