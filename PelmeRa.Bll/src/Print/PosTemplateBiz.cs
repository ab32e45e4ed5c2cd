/*
 * Maintains receipt print templates and their pictures. Name checks and loads go through the
 * session; inserts, updates and picture removal go through PosTemplateDao. A picture is stored in
 * two steps: the Dao creates its row and returns an id, then the session writes the image bytes
 * into that row.
 */
using PelmeRa.Dal.Print;
using PelmeRa.Model.Print;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Print
{
    /// <summary>
    /// 小票打印模板 业务逻辑
    /// </summary>
    public partial class PosTemplateBiz : EntityBiz<PosTemplateBiz, PosTemplate>
    {
        /// <summary>
        /// Loads the template by id through the base Load.
        /// </summary>
        public virtual PosTemplate SelectPosTemplate(string id)
        {
            return Load(id);
        }

        /// <summary>
        /// 其他模板是否已用此名称
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            PosTemplate t = Session.SearchBy<PosTemplate>("Name", new object[] { BaseUtil.VarToStr(name) });
            // A match counts as taken only when its Id differs from id, compared in lower case.
            // Renaming a template to its own name therefore returns false, and so does a name with
            // no match.
            return t != null && BaseUtil.VarToStr(t.Id).ToLower() != BaseUtil.VarToStr(id).ToLower();
        }

        /// <summary>
        /// 新增模板, 返回新模板Id
        /// </summary>
        public virtual string InsertPosTemplate(string name, string templateWidth, string freshNotPrint, string printAutoLine,
            string printSalePriceDecimal, string xml, string evtatixTakeFlag, string printCartFlag)
        {
            return Get<PosTemplateDao>().InsertPosTemplate(name, templateWidth, freshNotPrint, printAutoLine, printSalePriceDecimal, xml, evtatixTakeFlag, printCartFlag);
        }

        /// <summary>
        /// Takes no evtatixTakeFlag, unlike InsertPosTemplate, and passes the rest to the Dao's
        /// UpdatePosTemplateName.
        /// </summary>
        public virtual void UpdatePosTemplate(string id, string name, string templateWidth, string freshNotPrint, string printAutoLine,
            string printSalePriceDecimal, string xml, string printCartFlag)
        {
            Get<PosTemplateDao>().UpdatePosTemplateName(id, name, templateWidth, freshNotPrint, printAutoLine, printSalePriceDecimal, xml, printCartFlag);
        }

        /// <summary>
        /// 导入模板文件(名称、XML、宽度)
        /// </summary>
        public virtual void InserPosTemplate(string name, string xml, string templateWidth)
        {
            // An import carries only name, XML and width to the Dao.
            Get<PosTemplateDao>().InserPosTemplateName(name, xml, templateWidth);
        }

        /// <summary>
        /// 模板的顶部/底部图片(position), 同位置旧图片被替换
        /// </summary>
        public virtual void InsertPosTemplatePic(string templateId, string operId, string position, byte[] fileData, string picWidth, string picHeight)
        {
            // The row has to exist before SaveBlob can fill its FileData column, so the insert
            // runs first and its returned id is where the bytes are written.
            string picId = Get<PosTemplateDao>().InsertPosTemplatePic(templateId, operId, position, picWidth, picHeight);
            Session.SaveBlob<PosTemplatePic>(picId, "FileData", fileData);
        }

        public virtual int DeletePosTemplatePic(string templateId, string position)
        {
            // Returns the Dao's integer result for this template and position.
            return Get<PosTemplateDao>().DeletePosTemplatePic(templateId, position);
        }
    }
}
