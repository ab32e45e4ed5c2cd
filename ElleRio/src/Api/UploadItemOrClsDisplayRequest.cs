/*
 * Carries a list of ItemOrClsDisplay entries for upload.
 */
using System.Collections.Generic;
using ElleRio.BaseInfo;

namespace ElleRio.Api
{
    public class UploadItemOrClsDisplayRequest
    {
        public List<ItemOrClsDisplay> ListUpload { get; set; }
    }
}
