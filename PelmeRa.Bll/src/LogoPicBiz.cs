/*
 * Stores, removes and checks the logo picture of the LogoPic entity. Writing goes through
 * Session.SaveBlob, while deletion and the existence check are left to LogoPicDao.
 */
using LanteTec.Bll;
using PelmeRa.Dal;
using ZalvoRa.Core;
using PelmeRa.Dal.Purchase;

namespace PelmeRa.Bll
{
    public class LogoPicBiz : EntityBiz<LogoPicBiz, PelmeRa.Model.LogoPic>
    {
        /// <summary>
        /// 更新 图片
        /// </summary>
        /// <param name="key"></param>
        /// <param name="str"></param>
        public virtual void UpPicture(double key, byte[] str)
        {
            // Writes the bytes into the LogoPicture column of the LogoPic row whose key is given.
            Session.SaveBlob<PelmeRa.Model.LogoPic>(key, "LogoPicture", str);
        }

        /// <summary>
        /// 删除图片
        /// </summary>
        public virtual void DeleteEntry()
        {
            Get<LogoPicDao>().DeleteEntry();
        }

        /// <summary>
        /// 图片是否存在
        /// </summary>
        /// <returns></returns>
        public virtual bool Exists()
        {
            return Get<LogoPicDao>().Exists();
        }
    }
}
