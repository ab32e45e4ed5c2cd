/*
 * Maps an image stored for a receipt template: raw bytes in FileData with a position, width and
 * height, keyed by its own Id and carrying a TemplateId.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Print
{
    [Table("PosTemplatePic")]
    [Desc("小票打印图片")]
    public class PosTemplatePic : Entity
    {
        [PK]
        [Desc("图片Id")]
        public string Id { get; set; }

        [Desc("小票模板名称")]
        public string TemplateId { get; set; } 

        [Desc("添加修改人")]
        public string OperId { get; set; } 

        [Desc("位置")]
        public string Position { get; set; } 

        [Desc("文件")]
        public byte[] FileData { get; set; }

        /// <summary>
        /// Width and height are strings, so callers must parse them before using them as numbers.
        /// </summary>
        [Desc("图片宽度")]
        public string PicWidth { get; set; }

        [Desc("图片高度")]
        public string PicHeight { get; set; }
    }
}
