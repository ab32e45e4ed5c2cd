/*
 * Runs the example end to end. It rebuilds the local databases and applies the upgrade steps
 * twice, to show that the second run does nothing. It then adds a branch and two items, saves
 * branch prices for them through ItemBLL and prints the results. Finally it inserts a VIP through
 * VipBLL and reads it back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BelleLin;
using DorraVik;
using JalnoVo;

namespace BelleLinExample
{
    public static class Program
    {
        public static int Main()
        {
            LocalDatabase.Create();
            Console.WriteLine("databases: " + LocalDatabase.BasePath + " , " + LocalDatabase.SalePath);

            List<string> run = UpgradePosRunner.Run();
            Console.WriteLine("upgrade steps run: " + run.Count + " versions, " + run[0] + " .. " + run[run.Count - 1]);
            // The first run stored the newest version, so every step now compares at or below it
            // and the count printed is 0.
            Console.WriteLine("second run: " + UpgradePosRunner.Run().Count + " versions (all applied)");

            const string branchId = "0001";
            LocalDatabase.AddBranch(branchId, "1");
            LocalDatabase.AddDictionaries();
            LocalDatabase.AddItem("10001", "矿泉水", "6900000000011", 2.0, "0");
            LocalDatabase.AddItem("10002", "面包", "6900000000028", 5.5, "0");

            // Branch prices of the two items, saved through ItemBLL / ItemDAO.
            DataTable prices = new DataTable();
            // Columns added by name alone are string columns, so the prices below are passed as
            // text.
            foreach (string column in new[] { "ItemId", "Barcode", "UnitBarcodeFlag", "NewRetailPrice", "NewVipPrice", "NewVipPrice2", "NewVipPrice3", "NewVipPrice4", "NewVipPrice5" })
            {
                prices.Columns.Add(column);
            }
            prices.Rows.Add("10001", "6900000000011", "0", "1.8", "1.6", "1.6", "1.6", "1.6", "1.6");
            prices.Rows.Add("10002", "6900000000028", "0", "5.0", "4.5", "4.5", "4.5", "4.5", "4.5");
            ItemBLL itemBll = new ItemBLL();
            // Both rows carry the branch id given here, so the prices apply to branch 0001 only.
            itemBll.UpdateItemBranchPrice(prices, branchId);
            foreach (string id in new[] { "10001", "10002" })
            {
                Item item = itemBll.SelectItem(branchId, id, "", false)[0];
                Console.WriteLine("item " + item.Id + " " + item.ItemName + " retail " + item.RetailPrice + " vip " + item.ViplPrice);
            }

            VipBLL vipBll = new VipBLL();
            // The class row is added before the VIP, so the class id '01' that the VIP refers to
            // has a row in VipCls.
            LocalDatabase.AddVipCls("01", "普通卡");
            Vip vip = new Vip { Id = "V0001", VipClsId = "01", CardFlag = "0", Status = "2", VipName = "张三", Mobile = "13800000000",
                BeginDate = DateTime.Today.ToString("yyyy-MM-dd"), EndDate = DateTime.Today.AddYears(1).ToString("yyyy-MM-dd"), BranchId = branchId, Password = "" };
            vipBll.InsertVip(vip);
            Vip back = vipBll.Load("V0001");
            Console.WriteLine("vip " + back.Id + " " + back.VipName + " " + back.Mobile + " class " + back.VipClsName + " status " + back.VipCardStatus);
            return 0;
        }
    }
}
