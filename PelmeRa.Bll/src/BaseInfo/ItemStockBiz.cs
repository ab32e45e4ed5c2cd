using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;

using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Dal.BaseInfo;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// ItemStock业务逻辑组件。
    /// </summary>
    public class ItemStockBiz : EntityBiz<ItemStockBiz, ItemStock>
    {
    }
}
