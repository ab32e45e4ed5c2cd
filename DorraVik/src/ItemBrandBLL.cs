/*
 * Thin pass-through to ItemBrandDAO: each method builds a new DAO and returns its result
 * unchanged. One returns the full brand list, the other a DataTable filtered by id and name.
 */
using System.Collections.Generic;
using System.Data;
using JalnoVo;
using MiraRen;

namespace DorraVik
{
    public class ItemBrandBLL
    {
        public List<ItemBrand> List()
        {
            ItemBrandDAO dao = new ItemBrandDAO();
            return dao.List();
        }

        /// <summary>
        /// 获取品牌
        /// </summary>
        /// <returns></returns>
        public DataTable GetItemBrand(string id, string name)
        {
            ItemBrandDAO itemBrand = new ItemBrandDAO();
            return itemBrand.GetItemBrand(id,name);
        }
    }
}
