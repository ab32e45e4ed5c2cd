/*
 * Deletes bulletin types and reports whether any bulletin content still uses a given type.
 */
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.CRM
{
    /// <summary>
    /// 公告类别数据持久化
    /// </summary>
    public class BulletinTypeDao : BaseDao
    {
        /// <summary>
        /// 删除一个或多个(逗号或分号分隔)类别
        /// </summary>
        public void Delete(string id)
        {
            // Ids may be separated by ',' or ';' and may arrive quoted, so "'01';'02'" becomes
            // @Id0='01' and @Id1='02'. Empty pieces are skipped.
            SqlParameter[] parameters = BaseUtil.VarToStr(id).Split(',', ';').Select(s => s.Trim().Trim('\'').Trim()).Where(s => s != "")
                .Select((s, i) => new SqlParameter("@Id" + i, s)).ToArray();
            // When no usable id is left, nothing is executed.
            if (parameters.Length == 0)
                return;
            this.Context.Execute("delete from BulletinType where Id in (" + string.Join(",", parameters.Select(p => p.ParameterName)) + ")", parameters);
        }

        /// <summary>
        /// 1: 已有公告使用该类别; 0: 没有
        /// </summary>
        public int IsUse(string key)
        {
            return BaseUtil.VarToInt(this.Context.GetScalar("select count(1) from BulletinContent where Type=@Type", new SqlParameter("@Type", key ?? string.Empty))) > 0 ? 1 : 0;
        }
    }
}
