/*
 * Carries one picture record linked to a product through ItemId, as image bytes and a path, plus a
 * memo and the Func operation code, for data-contract serialization.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{    
    /// <summary>
    /// 商品图片
    /// </summary>
    [DataContract]
    public class ItemPicEntity
    {

        /// <summary>
        /// FlowId is a double here, while ItemEntity declares its FlowId as an int.
        /// </summary>
        [DataMember]
        public double FlowId
        {
            get;
            set;
        }

        [DataMember]
        public string ItemId
        {
            get;
            set;
        }

        /// <summary>
        /// A byte array travels as base64 text in XML data contracts; null passes unchecked.
        /// </summary>
        [DataMember]
        public byte[] ItemPicture
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo
        {
            get;
            set;
        }

        /// <summary>
        /// 功能 0-merge into同步商品信息 1-insert插入商品信息 2-update更新商品信息 3-delete删除商品信息
        /// </summary>
        [DataMember]
        public string Func
        {
            get;
            set;
        }

        /// <summary>
        /// 图片路径
        /// </summary>
        [DataMember]
        public string PicturePath
        {
            get;
            set;
        }
    }
}
