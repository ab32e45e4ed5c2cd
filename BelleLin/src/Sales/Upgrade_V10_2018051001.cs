/*
 * Seeds six hot-key function entries into SysHotKeyConfig in the base database, not the sale
 * database, then runs the base upgrade step. Each entry gets NULL KeyCode, KeyName and FuncDesc,
 * so no key is bound.
 */
using System.Linq;
using MiraRen;

namespace BelleLin.Sales
{
    /// <summary>
    /// 添加快捷键
    /// </summary>
    public class Upgrade_V10_2018051001 : UpgradeHelperSale
    {

        public override void UpgradePos(string version)
        {
            // Each INSERT ... SELECT ... WHERE NOT EXISTS adds its row only if no row has both the
            // same FuncId and FuncName, so rerunning inserts nothing; a row with the same FuncId
            // under another FuncName does not block it.
            string strSql = @"insert into SysHotKeyConfig(FuncId,FuncName,KeyCode,KeyName,FuncDesc) 
select '119','连称开关',NULL,NULL,NULL 
where not exists(select * from SysHotKeyConfig where FuncId='119' and FuncName='连称开关'); 
 
insert into SysHotKeyConfig(FuncId,FuncName,KeyCode,KeyName,FuncDesc) 
select '90001','清皮',NULL,NULL,NULL 
where not exists(select * from SysHotKeyConfig where  FuncId='90001' and FuncName='清皮');  

insert into SysHotKeyConfig(FuncId,FuncName,KeyCode,KeyName,FuncDesc) 
select '10028','置零',NULL,NULL,NULL 
where not exists(select * from SysHotKeyConfig where  FuncId='10028' and FuncName='置零');  

insert into SysHotKeyConfig(FuncId,FuncName,KeyCode,KeyName,FuncDesc) 
select '10029','凑整',NULL,NULL,NULL 
where not exists(select * from SysHotKeyConfig where  FuncId='10029' and FuncName='凑整');  

insert into SysHotKeyConfig(FuncId,FuncName,KeyCode,KeyName,FuncDesc) 
select '10031','切换出货仓',NULL,NULL,NULL 
where not exists(select * from SysHotKeyConfig where  FuncId='10031' and FuncName='切换出货仓');  

insert into SysHotKeyConfig(FuncId,FuncName,KeyCode,KeyName,FuncDesc) 
select '10032','上传日志',NULL,NULL,NULL 
where not exists(select * from SysHotKeyConfig where  FuncId='10032' and FuncName='上传日志');  
";
            MiraRen.SQLiteHelper.ExecuteNonQuery_Base(strSql, null);

            base.UpgradePos(version);
        }
    }
}
