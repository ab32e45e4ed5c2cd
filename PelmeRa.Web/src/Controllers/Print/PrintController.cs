/*
 * Declares plain data shapes for print-template exchanges: an update payload, a lookup by template
 * name, a lookup result row and a full template description. Every member is a string property
 * except TempateFormat, which is typed object. These types therefore only carry values; they
 * neither validate nor convert them.
 */
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Bll;
using System.Data.SqlClient;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace PelmeRa.Web.Controllers.Print
{
    /// <summary>
    /// Holds the editable settings of one template keyed by Id. Sizes, margins and flags all arrive
    /// as text, so anything numeric must be parsed by whoever consumes them.
    /// </summary>
    public class UpdateRequestModel
    {        
        public string Id { get; set; }
        public string Name { get; set; }
        public string XML { get; set; }

        /// <summary>
        /// Several names differ from PrintTemplateModel (Width vs TemplateWidth, XML vs
        /// TempateFormat, evtatixTakeFlag vs EvtatixTakeFlag). Matching members by exact name would
        /// not pair them.
        /// </summary>
        public string Width { get; set; }

        public string TopPicWidth { get; set; }
        public string TopPicHeight { get; set; }
        public string TopPicUrl { get; set; }
        public string BottomPicWidth { get; set; }
        public string BottomPicHeight { get; set; }
        public string BottomPicUrl { get; set; }

        public string freshNotPrint { get; set; }

        public string PrintAutoLine { get; set; }

        public string PrintSalePriceDecimal { get; set; }

        public string top_empty_up { get; set; }
        public string top_empty_down { get; set; }       
        public string bottom_up { get; set; }
        public string bottom_down { get; set; }

        public string evtatixTakeFlag { get; set; }
        public string printCartFlag { get; set; }
        


    }

    /// <summary>
    /// Carries only the template name to search by.
    /// </summary>
    public class QueryRequestModel
    {
        public string TemplateName { get; set; }
    }

    /// <summary>
    /// One summary row per template: its id, its name and a memo.
    /// </summary>
    public class QueryResponseModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Memo { get; set; }

    }

    /// <summary>
    /// Full description of a template, including the system-default flag, picture sizes, margins
    /// and per-section dotted-line settings.
    /// </summary>
    public class PrintTemplateModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string SysDefaultFlag { get; set; }
        public string TemplateWidth { get; set; }
        /// <summary>
        /// Typed object, so it can hold either text or a structured value.
        /// </summary>
        public object TempateFormat { get; set; }

        public string TopPicWidth { get; set; }
        public string TopPicHeight { get; set; }

        public string TopPicUrl { get; set; }
        public string BottomPicWidth { get; set; }
        public string BottomPicHeight { get; set; }
        public string BottomPicUrl { get; set; }

        public string freshNotPrint { get; set; }

        public string PrintAutoLine { get; set; }

        public string PrintCartFlag { get; set; }

        public string PrintSalePriceDecimal { get; set; }

        public string top_empty_up { get; set; }
        public string top_empty_down { get; set; }

        public string bottom_up { get; set; }
        public string bottom_down { get; set; }




        /// <summary>
        /// Dotted-line settings are grouped by receipt section: four for the head, two for sale,
        /// one for pay and three for the bottom.
        /// </summary>
        public string PrintHeadDottedLine1 { get; set; }
        public string PrintHeadDottedLine2 { get; set; }
        public string PrintHeadDottedLine3 { get; set; }
        public string PrintHeadDottedLine4 { get; set; }

        public string PrintSaleDottedLine1 { get; set; }
        public string PrintSaleDottedLine2 { get; set; }


        public string PrintPayDottedLine1 { get; set; }

        public string PrintbottomDottedLine1 { get; set; }
        public string PrintbottomDottedLine2 { get; set; }
        public string PrintbottomDottedLine3 { get; set; }

        /// <summary>
        /// The flag value paired with its display name.
        /// </summary>
        public string EvtatixTakeFlag { get; set; }
        public string EvtatixTakeFlagName { get; set; }
        

    }

}
