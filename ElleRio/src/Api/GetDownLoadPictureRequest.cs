/*
 * Request carrying the list of picture file strings to download.
 */
using System;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class GetDownLoadPictureRequest
    {
        public List<String> Files { get; set; }
    }
}
