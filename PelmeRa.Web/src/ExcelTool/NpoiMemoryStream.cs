/*
 * A memory stream whose Close does nothing while AllowClose is false, so a writer that closes it
 * leaves it open.
 */
using System.IO;

namespace PelmeRa.Web.ExcelTool
{
    public class NpoiMemoryStream : MemoryStream
    {
        public NpoiMemoryStream()
        {
            AllowClose = true;
        }
        /// <summary>
        /// 是否允许关闭
        /// </summary>
        public bool AllowClose { get; set; }

        public override void Close()
        {
            if (AllowClose)
            {
                base.Close();
            }
        }
    }
}
