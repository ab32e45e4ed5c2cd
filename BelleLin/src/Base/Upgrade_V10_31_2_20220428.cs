/*
 * Creates the ItemParentIdIndex index on Item(ParentId) unless sqlite_master already has an index
 * of that name, then runs the base class step.
 */
using MiraRen;

namespace BelleLin.Base
{
    public class Upgrade_V10_31_2_20220428 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
                string sqlstrfindtable = "Select count(1) From sqlite_master where name='ItemParentIdIndex' and type ='index'";
                // Only the index name is checked, not its columns.
                bool existIndex = int.Parse(SQLiteHelper.ExecuteScalar_Base(sqlstrfindtable).ToString()) > 0;

                if (!existIndex)
                {
                    SQLiteHelper.ExecuteNonQuery_Base(@"CREATE INDEX ItemParentIdIndex ON Item (ParentId); ");
                }

            base.UpgradePos(version);
        }

    }
}
