/*
 * Holds the installer's fixed settings and its variant-dependent names. The product ID and the
 * Chinese display name are chosen by switching on MultiVersion.MultiVersion_Type. The database
 * credentials start from defaults in mutable static fields, and the current password is encrypted
 * on each read.
 */
namespace WebShopInstaller
{
    class ConstConfig
    {
        internal const string ProdType = "0";

        internal const string AuthType = "2";

        internal const string CoreDllFileName = "BelneFen.dll";

        /// <summary>
        /// 蛙笑数据库管理账户ID
        /// </summary>
        internal const string DbDefaultUserId = "webshop";

        /// <summary>
        /// 蛙笑数据库管理账户密码
        /// </summary>
        internal const string DbDefaultPwd = "<db-password>";

        internal const string ProdShortChsName = "蛙笑管理软件";
        /// <summary>
        /// 正则表达式文本。本程序正文件/数据库名适用。
        /// </summary>
        internal const string ValidNameRegText = @"[0-9a-zA-Z /\\:_\(\)]";

        /// <summary>
        /// 和硬件标识绑定的产品标识
        /// </summary>
        public static string ProdId
        {
            get
            {
                // Default ID for every variant type not listed below; only "bldpro" changes it.
                string prodId = "Web1";
                switch (MultiVersion.MultiVersion_Type)
                {
                    case "bldpro":
                        prodId = "BLDPRO";
                        break;
                }
                return prodId;
            }
        }

        /// <summary>
        /// Not readonly, so other code can replace the default account and password; the
        /// encrypted-password properties read DbPwd at each access and so follow any change.
        /// </summary>
        internal static string DbUserId = ConstConfig.DbDefaultUserId;

        internal static string DbPwd = ConstConfig.DbDefaultPwd;

        internal static string EncryDbPwdWithBracket
        {
            get
            {
                // Same encrypted text as EncryDbPwdWithoutBracket, wrapped in braces, e.g. a
                // result X becomes {X}.
                return '{' + ConstConfig.EncryDbPwdWithoutBracket + '}';
            }
        }

        internal static string EncryDbPwdWithoutBracket
        {
            get
            {
                return ZalvoRa.Core.StreamUtil.Encrypt(ConstConfig.DbPwd, "YOUR_KEY");
            }
        }

        /// <summary>
        /// 产品中文名称
        /// </summary>
        internal static string ProdChsName
        {
            get
            {
                // Returned unchanged for any variant type other than the three cases below.
                string prodChsName = "evrorix·蛙笑在线商业管理软件";
                switch (MultiVersion.MultiVersion_Type)
                {
                    case "bldpro":
                        prodChsName = "科脉便利PRO商业管理软件";
                        break;
                    case "jdcloud":
                        prodChsName = "京东云Elite科脉专卖连锁总部配送系统";
                        break;
                    case "zhj":
                        prodChsName = "智海鲸";
                        break;
                }

                return prodChsName;
            }
        }
    }

}
