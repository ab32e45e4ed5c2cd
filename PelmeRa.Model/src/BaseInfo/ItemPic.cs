/*
 * Holds two picture records for items. ItemPic maps the ItemPic table with a memo, HTML picture
 * text and a main picture id, listed by FlowId descending. ItemPictures keeps only FlowId, ItemId
 * and one picture value, and has no table, join or order attributes.
 */
namespace PelmeRa.Model.BaseInfo
{
    using Model = LanteTec.Model;

    [Model.Desc("商品图片表")]
    [Model.Table("ItemPic")]
    [Model.OrderBy(" a.FlowId desc ")]
    public class ItemPic : Model.Entity
    {
        [Model.PK]
        [Model.Desc("流水号")]
        public double FlowId { get; set; }
        [Model.Desc("商品编码")]
        public string ItemId { get; set; }

        [Model.Desc("备注")]
        public string Memo { get; set; }

        [Model.Desc("商品图片")]
        public string HTMLPric { get; set; }
        [Model.Desc("主图片编码")]
        public string PicId { get; set; }
    }

    public class ItemPictures:Model.Entity
    {
        [Model.PK]
        [Model.Desc("流水号")]
        public double FlowId { get; set; }

        [Model.Desc("商品编码")]
        public string ItemId { get; set; }

        [Model.Desc("商品图片")]
        public string ItemPicture { get; set; }
    }
}
