/*
 * Stores and retrieves a member photo keyed by member id. SearchById finds the VipPhoto record
 * through Session, and UpPicture writes the bytes into its VipPhoto blob column. LoadPicture and
 * Delete go through VipPhotoDao.
 */
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 业务逻辑类VipPhotoBiz 的摘要说明。
    /// </summary>
    public class VipPhotoBiz : EntityBiz<VipPhotoBiz, VipPhoto>
    {
        #region 加载类别录表实体

        public virtual VipPhoto SearchById(string key)
        {
            return Session.SearchBy<VipPhoto>("VipId", key);
        }

        #endregion

        #region
        public virtual void UpPicture(double key, byte[] str)
        {
            // The key is numeric here, while lookup, load and delete take text keys.
            Session.SaveBlob<VipPhoto>(key, "VipPhoto", str);
        }

        public virtual byte[] LoadPicture(string key)
        {
            return Get<VipPhotoDao>().LoadImage(key);
        }
        #endregion
        public override void Delete(string key)
        {
            Get<Dal.VipPhotoDao>().Delete(key);
        }
    }
}
