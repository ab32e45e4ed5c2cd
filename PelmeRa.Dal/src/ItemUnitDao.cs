/*
 * Answers whether a unit FlowId is the lowest among its item's units, and lists every unit id.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Data;
using System.Linq;

namespace PelmeRa.Dal
{
    public class ItemUnitDao : BaseDao
    {
        public bool IsMinFlowId(double flowId)
        {
            // Takes the smallest FlowId among all units of the item (or items) owning flowId; the
            // double is written into the text with ToString.
            string sql = @" select 
                                  min(FlowId) 
                            from  ItemUnit 
                            where ItemId 
                            in(select ItemId from ItemUnit where FlowId=" + flowId.ToString() + ")";

            // Returns true when that minimum equals flowId according to BaseUtil.Dequal with 4 as
            // its precision argument.
            return BaseUtil.Dequal(BaseUtil.VarToFloat(Context.GetScalar(sql)), flowId, 4);
        }

        public IDataReader GetAllUnitIds()
        {
            string sql = @" select Id from Unit";
            return Context.GetRecordReader(sql);
        }
    }
}
