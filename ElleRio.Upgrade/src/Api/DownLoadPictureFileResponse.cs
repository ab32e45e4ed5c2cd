using ElleRio.Upgrade.BaseInfo;

namespace ElleRio.Upgrade.Api
{
    /// <summary>
    /// Picture download answer carrying the file data, with Msg as the message for the user.
    /// </summary>
    public class DownLoadPictureFileResponse
    {
        /// <summary>
        /// 下载的文件
        /// </summary>
        public KMFile File { set; get; }

        /// <summary>
        /// 提示消息
        /// </summary>
        public string Msg { set; get; }
    }
}
