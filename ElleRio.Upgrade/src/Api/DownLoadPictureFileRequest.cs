/*
 * Request naming the KMFile to download and whether the big or small picture is wanted.
 */
using ElleRio.Upgrade.BaseInfo;

namespace ElleRio.Upgrade.Api
{
    public class DownLoadPictureFileRequest
    {
        /// <summary>
        /// 文件信息
        /// </summary>
        public KMFile File { set; get; }

        /// <summary>
        /// true下载大图,false下载小图
        /// </summary>
        public bool IsBigPicture { set; get; }
    }
}
