/*
 * Keeps the VipBaseIntegral points rules in memory in a static list that all instances share, so
 * the getters run no queries. The static constructor fills the list once before the type is first
 * used, and ResetVipBaseIntegral reloads it. The three getters filter that list by branch, member
 * class and range type (all-store, class or brand). An empty BranchId or VipClsId on a rule acts
 * as a wildcard, and the results are ordered so the most specific rule comes first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using Quanerel.Core;
using JalnoVo;
using VelleVel;

namespace MiraRen
{
    public class VipBaseIntegralDao : SQLiteHelper
    {
        /// <summary>
        /// The list is replaced as a whole on load and is never changed in place.
        /// </summary>
        private static List<VipBaseIntegral> cacheVipBaseIntegral;
        public VipBaseIntegralDao()
        {
            CreateConnectionString_Base();
        }

        /// <summary>
        /// The runtime runs this once, before the type is first used. If the read throws, later
        /// uses of the type fail with a TypeInitializationException.
        /// </summary>
        static VipBaseIntegralDao()
        {
            List<VipBaseIntegral> list = new List<VipBaseIntegral>();


            string cmdText = " Select FlowId,IntegralRangeType,IntegralRangeCode,ConsAmt,IntegralScore,VipClsId,BranchId From VipBaseIntegral ";
            using (IDataReader reader = ExecuteReader_Base(cmdText, null))
            {

                while (reader.Read())
                {
                    VipBaseIntegral model = new VipBaseIntegral();
                    model.FlowId = GetDouble(reader["FlowId"]);
                    model.IntegralRangeType = GetString(reader["IntegralRangeType"]);
                    model.IntegralRangeCode = GetString(reader["IntegralRangeCode"]);
                    model.ConsAmt = GetDouble(reader["ConsAmt"]);
                    model.IntegralScore = GetDouble(reader["IntegralScore"]);
                    model.VipClsId = GetString(reader["VipClsId"]);
                    model.BranchId = GetString(reader["BranchId"]);
                    list.Add(model);
                }
            }
            // The field is assigned only after every row has been read, so getters never see a
            // partly filled list.
            cacheVipBaseIntegral = list;
        }

        public void ResetVipBaseIntegral()
        {
            // Reads the same rows as the static constructor into a new list and swaps the field at
            // the end. Getters already running keep their reference to the previous complete list.
            List<VipBaseIntegral> list = new List<VipBaseIntegral>();
            string cmdText = " Select FlowId,IntegralRangeType,IntegralRangeCode,ConsAmt,IntegralScore,VipClsId,BranchId From VipBaseIntegral ";
            using (IDataReader reader = ExecuteReader_Base(cmdText, null))
            {

                while (reader.Read())
                {
                    VipBaseIntegral model = new VipBaseIntegral();
                    model.FlowId = GetDouble(reader["FlowId"]);
                    model.IntegralRangeType = GetString(reader["IntegralRangeType"]);
                    model.IntegralRangeCode = GetString(reader["IntegralRangeCode"]);
                    model.ConsAmt = GetDouble(reader["ConsAmt"]);
                    model.IntegralScore = GetDouble(reader["IntegralScore"]);
                    model.VipClsId = GetString(reader["VipClsId"]);
                    model.BranchId = GetString(reader["BranchId"]);
                    list.Add(model);
                }
            }
            cacheVipBaseIntegral = list;
        }
        /// <summary>
        /// 获取全店类型积分设置
        /// </summary>
        /// <returns></returns>
        public List<VipBaseIntegral> GetVipBaseIntegralItemList(string branchId, string vipClsId)
        {
            List<VipBaseIntegral> VipBaseIntegralList = cacheVipBaseIntegral;

            // Each OrderByDescending re-sorts the whole sequence. Enumerable.OrderBy is stable, so
            // the last call, BranchId, is the primary key and the earlier calls only break ties.
            // Descending order puts non-empty values first. Given rules with BranchId "" and
            // "B01", the "B01" rule leads, and within a branch a class-specific rule comes before
            // a class-wide one.
            return VipBaseIntegralList.Where(x => string.IsNullOrEmpty(x.BranchId) || x.BranchId== branchId)
                                        .Where(x => string.IsNullOrEmpty(x.VipClsId) || x.VipClsId == vipClsId)
                                        .Where(x => x.IntegralRangeType == ((int)VipBaseIntegralRangeType.All).ToString())//0为全店限定   
                                        .OrderByDescending(x => x.VipClsId)
                                        .OrderByDescending(x => x.BranchId)//降序，选择最优
                                        .ToList();
        }

        public List<VipBaseIntegral> GetVipBaseIntegralItemClsList(string branchId, string vipClsId)
        {

            List<VipBaseIntegral> VipBaseIntegralList = cacheVipBaseIntegral;

            // Rules are not filtered by IntegralRangeCode, so rules for every class come back.
            // IntegralRangeCode is only the last tie-break after BranchId and VipClsId.
            return VipBaseIntegralList.Where(x => string.IsNullOrEmpty(x.BranchId) || x.BranchId == branchId)
                                        .Where(x => string.IsNullOrEmpty(x.VipClsId) || x.VipClsId == vipClsId)
                                        .Where(x => x.IntegralRangeType == ((int)VipBaseIntegralRangeType.Cls).ToString())
                                        .OrderByDescending(x => x.IntegralRangeCode)
                                        .OrderByDescending(x => x.VipClsId)
                                        .OrderByDescending(x => x.BranchId)//降序，选择最优
                                        .ToList();
        }

        public List<VipBaseIntegral> GetVipBaseIntegralItemBrandList(string branchId, string vipClsId, string brandId)
        {

            List<VipBaseIntegral> VipBaseIntegralList = cacheVipBaseIntegral;

            

            // Only rules whose IntegralRangeCode equals brandId are kept. The IntegralRangeCode
            // ordering is therefore the same for every row, and BranchId then VipClsId decide the
            // order.
            return VipBaseIntegralList.Where(x => string.IsNullOrEmpty(x.BranchId) || x.BranchId == branchId)
                                        .Where(x => string.IsNullOrEmpty(x.VipClsId) || x.VipClsId == vipClsId)
                                        .Where(x => x.IntegralRangeType == ((int)VipBaseIntegralRangeType.Brand).ToString())
                                        .Where(x => x.IntegralRangeCode == brandId)
                                        .OrderByDescending(x => x.IntegralRangeCode)
                                        .OrderByDescending(x => x.VipClsId)
                                        .OrderByDescending(x => x.BranchId)//降序，选择最优
                                        .ToList();
        }

    }
}
