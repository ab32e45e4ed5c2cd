/*
 * Holds business logic for delivery routes: checks on code and name uniqueness, a delete guard,
 * and upkeep of the route's ordered branch stops, mostly delegated to DeliveryWayDao. ValiteDelete
 * returns an empty string when deletion may go ahead, or a message naming the route otherwise.
 * Stops are stored one row at a time with an explicit sequence number. DeleteDeliveryWayEntryId
 * clears them all, and DeliveryWayInsert adds them back one by one.
 */
using System.Data;
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Dal.Delivery;
using PelmeRa.Model.Delivery;

namespace PelmeRa.Bll.Delivery
{
    /// <summary>
    /// 配送路线 业务逻辑
    /// </summary>
    public partial class DeliveryWayBiz : EntityBiz<DeliveryWayBiz, DeliveryWay>
    {
        /// <summary>
        /// 路线途经的机构(BranchId, BranchName), 按顺序
        /// </summary>
        public virtual DataTable ListAll(string wayId)
        {
            return DbUtil.ConvertTable(Get<DeliveryWayDao>().ListEntries(wayId));
        }

        /// <summary>
        /// 路线编码是否已存在
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            // A null or empty code returns false before any lookup.
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(id)) && Session.Exists<DeliveryWay>(BaseUtil.VarToStr(id));
        }

        /// <summary>
        /// 其他路线是否已用此名称
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            // The route's own record is excluded by comparing ids with case and surrounding spaces
            // ignored. For example, " r01" and "R01" count as the same route, so it is not a
            // clash.
            return Session.ListBy<DeliveryWay>("Name", BaseUtil.VarToStr(name))
                .Any(w => BaseUtil.VarToStr(w.Id).Trim().ToLower() != BaseUtil.VarToStr(id).Trim().ToLower());
        }

        /// <summary>
        /// 机构是否已在别的路线上
        /// </summary>
        public virtual bool IsExistPlan(string wayId, string branchId)
        {
            return Get<DeliveryWayDao>().IsBranchOnOtherWay(wayId, branchId);
        }

        /// <summary>
        /// 删除前检查: 已被装车单引用的路线不能删除; 可删时返回空串
        /// </summary>
        public virtual string ValiteDelete(string wayId)
        {
            // One referencing loading sheet is enough to block deletion.
            if (Get<DeliveryWayDao>().CountLoadingSheets(wayId) > 0)
            {
                return "线路[" + wayId + "]已被装车单引用，不能删除!";
            }
            return "";
        }

        /// <summary>
        /// 清空路线的途经机构
        /// </summary>
        public virtual void DeleteDeliveryWayEntryId(string wayId)
        {
            Get<DeliveryWayDao>().DeleteEntries(wayId);
        }

        /// <summary>
        /// 加入一个途经机构
        /// </summary>
        public virtual void DeliveryWayInsert(string wayId, int sequence, string branchId)
        {
            Get<DeliveryWayDao>().InsertEntry(wayId, sequence, branchId);
        }
    }
}
