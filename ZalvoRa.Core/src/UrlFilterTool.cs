/*
 * Exposes a fixed array of API path strings through the static read-only FilterUrl field; the
 * empty constructor does no work.
 */
namespace ZalvoRa.Core
{
    public class UrlFilterTool
    {
        public UrlFilterTool()
        {
        }

        public static readonly string[] FilterUrl = {"/posapi/Upgrade/DownloadFile", "/posapi/Retail/GetPOSTemplatePicEntityList", "/posapi/Tools/GeneratClientCode","/posapi/Sys/UploadFileInfo",  "/posapi/Sys/GetLogoPicEntityList","/api/Report/ExportReportData/","/api/Report/PrintReportData/" };
    }
}
