using MiraRen;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_3_3_20190605 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            //Update【Promotion】表添加字段【DiffItemNotCumuFlag】
            string sqlStr = "pragma table_info('Promotion');";
            DataSet tableInfoDataSet = SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (tableInfoDataSet.Tables[0].Rows.Count > 0)
            {
                bool hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "DiffItemNotCumuFlag".ToLower()) > 0;
                if (!hasColumn)
                {
                    sqlStr = "alter table Promotion add column DiffItemNotCumuFlag char(1) default('0') not null ;";
                }
                SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
            }

            //添加是否购物车分开显示商品开关
            string sqlStr2 = string.Empty;
            string getCountStr = "select count(1) from syssetting where Id='IsDoubleShowItemDeatil' ";
            int remarkCount = System.Convert.ToInt32(SQLiteHelper.ExecuteScalar_Base(getCountStr));
            if (remarkCount == 0)
            {
                sqlStr2 = @"insert into SysSetting(Id, name, [Value], ModifiableFlag, [Description] ) 
                                       values ('IsDoubleShowItemDeatil', '是否显示商品列表', '1', '0', '是否显示商品列表')";
                SQLiteHelper.ExecuteNonQuery_Base(sqlStr2);
            }
            else
            {
                // This branch overwrites a stored value with '1', while name, description and
                // ModifiableFlag stay as they were.
                sqlStr2 = " update SysSetting set Value='1' where Id='IsDoubleShowItemDeatil'; ";
                SQLiteHelper.ExecuteNonQuery_Base(sqlStr2);
            }

            base.UpgradePos(version);
        }
    }
}
