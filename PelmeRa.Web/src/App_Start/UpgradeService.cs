/*
 * Checks whether the database fits the running program, then brings the database forward by
 * running versioned SQL script files and patching web.config. IsNeedUpgrade compares the platform
 * and variant codes stored in SysSetting with AppVersion, then compares the stored version with
 * the program version. UpgradeDb reads the stored version from the Consts.System_Version_SQL
 * setting and may first run a one-off conversion script. It then picks a path from the formats
 * that GetFormatOrder reports: a date-style database version first replays V10 scripts and then
 * hands over to NewUpgradeDb, while a dotted version goes straight to NewUpgradeDb. Each executed
 * script is followed by SysSettingBiz.InValidateCache, so later reads see values the script wrote.
 * After the scripts, UpgradeDb adds web.config entries, ensures the Android package folders exist
 * and records in System_Version_Span how far the version moved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using PelmeRa.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;
using System.Configuration;
namespace PelmeRa.Web.App_Start
{
    public class UpgradeService
    {
        /// <summary>
        /// Three outcomes: null with errorMessage filled when the program must not run against this
        /// database, false when the stored version equals the program version, and true when the
        /// program version is newer. The checks run in order: platform type, variant code, presence
        /// of the stored version, then the version comparison.
        /// </summary>
        public static  bool? IsNeedUpgrade(out string errorMessage)
        {
            errorMessage = string.Empty;
            var dbPlatform = SysSettingBiz.Proxy.LoadByKeyS("System_Version_Type");//数据库平台
            var dbMultiPlatform = SysSettingBiz.Proxy.LoadByKeyS("System_MultiVersion_Type");
            // An empty stored platform value counts as "0", so a database without this value is
            // treated as the standard platform.
            string plat = dbPlatform.Value == "" ? "0" : dbPlatform.Value;//平台类型 0 ：标准版 1：定制版
            string multiPlatType = dbMultiPlatform.Value;//版本类型
            string currentPlat = new AppVersion().SysVerionType;//程序版本类型
            string currentVersionType = new AppVersion().SysMultiVersionType;
            if (currentPlat == plat)//平台是否一样
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>()
                {
                    {"Z","通用版" },
                    {"A","美妆" },
                    {"B","食品" },
                    {"C","母婴" },
                    {"D","便利店" },
                    {"E","水果" },
                    {"F","农资" },
                    {"G","京东云" },
                    {"H","酒水" },
                    {"I","食材" },
                };
                // Raises the mismatch only when the two variant codes differ and at least one of
                // them is not a key of the table above.
                if ((!dictionary.ContainsKey(currentVersionType) || !dictionary.ContainsKey(multiPlatType)) && currentVersionType != multiPlatType)
                {
                    string appVersionType = dictionary.ContainsKey(currentVersionType) ? dictionary[currentVersionType] : "未知版";
                    string dbVersionType = dictionary.ContainsKey(multiPlatType) ? dictionary[multiPlatType] : "未知版";
                    // Placeholder {1} takes the database label and {0} the program label, so the
                    // message names the database first.
                    errorMessage = string.Format("当前数据库版本[{1}]，和程序版本[{0}]不匹配!", appVersionType, dbVersionType);
                    return null;
                }
            }
            else
            {
                // Any platform value other than "0" is labelled as the custom edition, on both the
                // database side and the program side.
                string dataBase = plat == "0" ? "标准版" : "定制版";
                string upgradePackage = currentPlat == "0" ? "标准版" : "定制版";
                errorMessage = string.Format("蛙笑商业管理系统{0}不能用{1}升级包升级!", dataBase, upgradePackage);
                return null;
            }

            // The stored version is read only after the platform checks pass. A missing row or an
            // empty value stops here and never reaches VersionComparator.Compare, which throws on
            // empty input.
            var platformVersion = SysSettingBiz.Proxy.LoadByKeyS(Consts.System_Version_SQL);
            if (platformVersion == null || string.IsNullOrEmpty(platformVersion.Value))
            {
                errorMessage = "缺少设置：" + Consts.System_Version_SQL;
                return null;
            }
            // A negative result means the stored version is newer than this program version, so
            // the program is refused.
            int result = VersionComparator.Compare(new AppVersion().CurrentVersion, platformVersion.Value);
            if (result < 0)
            {
                errorMessage = string.Format("数据库版本大于程序版本，请升级程序到{0}版本。", platformVersion.Value);
                return null;
            }
            // Zero means equal versions and gives false. A positive result gives true, and this
            // includes a dotted program version against a date-style database version:
            // V21.0.10.20211102 against V10.2019.04.30.01 compares as 1 because format 2 outranks
            // format 1.
            return result == 0 ? false : true;
        }

        /// <summary>
        /// 增量升级数据库(即执行增量升级SQL)
        /// </summary>
        /// <param name="upgradeSqlFolder"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public static bool UpgradeDb(string upgradeSqlFolder, out string errMsg)
        {
            errMsg = string.Empty;
            DirectoryInfo dir = new DirectoryInfo(upgradeSqlFolder);
            
            // 如果数据库库名是kmshop_123456格式的特殊处理，先补升级小蛙的更新
            var dbName = MiscBiz.Proxy.GetDbName();
            var upgradeFromXw = SysSettingBiz.Proxy.LoadByKeyS("UpgradeFromXw");

            // Databases named pelmera_ followed by exactly six digits get a one-off conversion
            // script first, unless UpgradeFromXw is already "1".
            if (Regex.IsMatch(dbName, "^pelmera_\\d{6}$") && upgradeFromXw.Value != "1")
            {
                // The conversion script is looked up in an UpgradeSQLFromXw folder under the
                // parent of upgradeSqlFolder, i.e. beside the upgrade folder.
                var xwFile = new FileInfo(Path.Combine(dir.Parent.FullName, "UpgradeSQLFromXw/UpgradeXwToWx.sql"));
                if (!xwFile.Exists)
                {
                    errMsg = "未找到小蛙升级蛙笑的升级脚本。";
                    return false;
                }
                MiscBiz.Proxy.ExcuteSqlFile(xwFile);
            }

            var platformVersion = SysSettingBiz.Proxy.LoadByKeyS(Consts.System_Version_SQL);
            // Square brackets are stripped, and a missing setting row becomes an empty version
            // that the next lines replace.
            string dbVersion = (platformVersion == null ? "" : platformVersion.Value).Replace("[", "").Replace("]", "");
            string appVersion = new AppVersion().CurrentVersion;
            // Keeps the text before the first dot as the program's prefix, e.g. V21.0.10.20211102
            // gives V21.
            string appVer = appVersion.Substring(0, appVersion.IndexOf('.'));
            if (string.IsNullOrEmpty(dbVersion.Trim()))
            {
                // An empty database version becomes a date-style version under the program's
                // prefix, e.g. V21.2001.01.01.01. That value goes through the date-style branch
                // with build 2001010101, so it counts as older than every V10 script dated after
                // 2001.
                dbVersion = appVer + ".2001.01.01.01";
            }

            string dbVer = dbVersion.Substring(0, dbVersion.IndexOf('.'));
            // Equal versions return at once, so the web.config, Android folder and version-span
            // steps below are skipped.
            if (dbVersion == appVersion) //数据库版本号==程序版本号
            {
                return true;
            }
            else if (GetFormatOrder(appVersion) == 2 && GetFormatOrder(dbVersion) == 1) //数据库（当前是V10版本）  程序 V21版
            {
                #region 数据库（当前是V10版本）  程序 V21版
                // 从v10升级到v21, 先执行V10版本的sql，再从V10.1.0.20190401起按新版本号升级

                long dbVersionBuild;
                // The build is everything after the prefix with the dots removed, e.g.
                // V10.2019.04.30.01 gives 2019043001. Text that does not parse as a long stops the
                // upgrade.
                if (!long.TryParse(dbVersion.Substring(dbVer.Length + 1).Replace(".", ""), out dbVersionBuild))
                {
                    errMsg = string.Format("数据库版本({0})不能识别。", dbVersion);
                    return false;
                }
                // 2019043001 is the last date-style build this branch accepts; a database past it
                // is refused before any script runs.
                if (dbVersionBuild > 2019043001)
                {
                    errMsg = string.Format("数据库版本大于程序版本，请在经销商社区产品更新包中下载最新的升级包进行升级。", dbVersion);
                    return false;
                }
                // Every .sql file in the folder is examined here, and dotted-format names are left
                // to NewUpgradeDb.
                foreach (var f in dir.GetFiles("*.sql"))
                {
                    string dbUpName = f.Name.Replace("[", "").Replace("]", "").Replace(".sql", "");
                    if (GetFormatOrder(dbUpName,false) == 2)//跳过新格式版本号的脚本
                    {
                        continue;
                    }
                    // The pattern is not anchored, so it only has to occur somewhere inside the
                    // name.
                    string formatMonth = @"[V]\d\d[.]\d\d\d\d[.]\d\d[.]\d\d[.]\d\d";
                    Regex regex = new Regex(formatMonth, RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    Match matched = regex.Match(dbUpName.Replace(".sql", ""));
                    if (matched.Success)
                    {
                        try
                        {
                            // Names dated before March 2016 are skipped, e.g. V10.2016.02.15.01
                            // (year 2016, month 02). If the parse fails, the error is only logged
                            // and the file falls through to the checks below.
                            string[] parts = dbUpName.Split('.');
                            if (int.Parse(parts[1]) < 2016)
                            { continue; }
                            else if (int.Parse(parts[1]) == 2016 && int.Parse(parts[2]) < 3)
                            { continue; }
                        }
                        catch (Exception ex)
                        {
                            Share.Log("升级SQL过滤", ex.Message);
                        }
                        int p = dbUpName.IndexOf('.');
                        string dataName = dbUpName.Substring(0, p);
                        long dbUpBuild;//以SQL中的为准
                        // A script runs only when its prefix is V10 in any case and its build is
                        // above the database build and not above 2019043001. For example,
                        // V10.2018.06.01.01 gives build 2018060101.
                        if (dataName.ToLower() == "V10".ToLower() && long.TryParse(dbUpName.Substring(p + 1).Replace(".sql", "").Replace(".", ""), out dbUpBuild) && dbVersionBuild < dbUpBuild && dbUpBuild <= 2019043001)
                        {
                            MiscBiz.Proxy.ExcuteSqlFile(f);
                            SysSettingBiz.InValidateCache();//重新刷新系统设置缓存（防止SQL中更新了SysSetting表但是代码中缓存仍然是数据库没更新前读取的值）
                        }
                    }
                }
                // After the date-style scripts, the database is treated as dotted version
                // V10.1.0.20190401. NewUpgradeDb then runs each dotted script whose second and
                // third segments lie above 1 and 0 and up to the program's.
                if (!NewUpgradeDb(upgradeSqlFolder, appVersion, "V10.1.0.20190401", ref errMsg))
                {
                    return false;
                }

                #endregion
            }
            else if (GetFormatOrder(appVersion) == 2 && GetFormatOrder(dbVersion) == 2) 
            {
                // When both versions are dotted, the stored version is passed unchanged as the
                // starting point.
                if (!NewUpgradeDb(upgradeSqlFolder, appVersion, dbVersion, ref errMsg))
                {
                    return false;
                }
            }
            else
            {
                // Reached when the program version is date-style. An unrecognized format makes
                // GetFormatOrder throw before any branch is chosen, and that exception leaves this
                // method.
                errMsg = string.Format("程序版本({0})不能识别。", appVersion);
                return false;
            }

            // From here on, any exception becomes errMsg and a false result, even though the
            // database scripts have already run.
            try
            {
                //修改web.config
                var webSitePath = HttpContext.Current.Request.PhysicalApplicationPath;
                // webSitePath comes from HttpContext.Current, so this step needs to run inside a
                // web request; without one, the resulting exception is caught below.
                UpgradeWebConfing.CreatePriceTagServicesNote(webSitePath, "MireLio.Realize.PrintPriceTag.PrintPriceTagService", "PrintPriceTagService.svc");
                UpgradeWebConfing.CreateAppNote(webSitePath);
                UpgradeWebConfing.CreateAPPWCFServiceNote(webSitePath, "MireLio.Realize.APPService.APPWCFService", "APPWCFService.svc");

                //补充安卓版的包目录配置
                if (ConfigurationManager.AppSettings["AndroidposInstallPackDir"] == null)
                {
                    // When only the desktop key exists, the Android folder is derived by replacing
                    // every InstallPack in its path with AndroidInstallPack, e.g. X\InstallPack
                    // becomes X\AndroidInstallPack. That path is written to appSettings and the
                    // folder is created if absent; with neither key present, nothing happens.
                    if (ConfigurationManager.AppSettings["posInstallPackDir"] != null)
                    {
                        string androidInstallPackDir = ConfigurationManager.AppSettings["posInstallPackDir"].ToString().Replace("InstallPack", "AndroidInstallPack");
                        UpgradeWebConfing.ComCreateAppSettingsNote(webSitePath, "AndroidposInstallPackDir", androidInstallPackDir);
                        if (!Directory.Exists(androidInstallPackDir))
                        {
                            Directory.CreateDirectory(androidInstallPackDir);
                        }
                    }
                }
                else
                {
                    // An existing Android key is kept as it is; only its folder is created when
                    // missing.
                    string androidInstallPackDir = ConfigurationManager.AppSettings["AndroidposInstallPackDir"].ToString();
                    if (!Directory.Exists(androidInstallPackDir))
                    {
                        Directory.CreateDirectory(androidInstallPackDir);
                    }
                }
                if (ConfigurationManager.AppSettings["AndroidposUpgradePackDir"] == null)
                {
                    if (ConfigurationManager.AppSettings["posUpgradePackDir"] != null)
                    {
                        // Same rule for upgrade packages: every UpgradePack in the desktop path
                        // becomes AndroidUpgradePack.
                        string androidUpgradePackDir = ConfigurationManager.AppSettings["posUpgradePackDir"].ToString().Replace("UpgradePack", "AndroidUpgradePack");
                        UpgradeWebConfing.ComCreateAppSettingsNote(webSitePath, "AndroidposUpgradePackDir", androidUpgradePackDir);

                        if (!Directory.Exists(androidUpgradePackDir))
                        {
                            Directory.CreateDirectory(androidUpgradePackDir);
                        }
                    }
                }
                else
                {
                    string androidUpgradePackDir = ConfigurationManager.AppSettings["AndroidposUpgradePackDir"].ToString();
                    if (!Directory.Exists(androidUpgradePackDir))
                    {
                        Directory.CreateDirectory(androidUpgradePackDir);
                    }
                }

                //升级后数据库版本号与升级前不同时，记录版本跨度
                string dbScript = MiscBiz.Proxy.GetSystemValue(Consts.System_Version_SQL, "").Replace("[", "").Replace("]", "");
                // The version is read again after the scripts. A span is recorded only when it
                // differs from the bracket-free starting version, which may be the 2001 fallback
                // set above.
                if (dbScript != dbVersion)
                {
                    //计算月份跨度
                    int numSpan = 0;
                    // A date-style starting version adds the months from its date to April 2019.
                    // For example, V10.2018.06.01.01 gives (2019-2018)*12 + 4 - 6 = 10.
                    if (GetFormatOrder(dbVersion) == 1)
                    {//Date格式
                        string dbDate = dbVersion.Substring(dbVersion.IndexOf('.') + 1).Replace(".", "");
                        DateTime dateSys = DateTime.ParseExact("20190430", "yyyyMMdd", CultureInfo.CurrentCulture);
                        DateTime dateDb = DateTime.ParseExact(dbDate.Substring(0, 8), "yyyyMMdd", CultureInfo.CurrentCulture);
                        numSpan = (dateSys.Year - dateDb.Year) * 12 + dateSys.Month - dateDb.Month;
                    }
                    //主号码
                    int mainNum = BaseUtil.VarToInt(dbScript.Split('.')[1]) - (GetFormatOrder(dbVersion) == 2 ? BaseUtil.VarToInt(dbVersion.Split('.')[1]) : 0) + numSpan;
                    //子号码
                    string subNum = mainNum <= 3 ? "0" : (mainNum <= 6 ? "1" : "2");
                    //写入系统版本跨度
                    StringBuilder builder = new StringBuilder();
                    // Inserts the System_Version_Span row when it is absent and otherwise updates
                    // its value; only the bucket digit changes in this SQL.
                    string cmdStr = string.Format(@"IF NOT EXISTS(SELECT 1 FROM dbo.SysSetting WHERE Id = 'System_Version_Span')
                                                        BEGIN
	                                                        INSERT INTO dbo.SysSetting( Id , Name ,Value ,ModifiableFlag ,Description )
	                                                        VALUES  ( 'System_Version_Span' , '系统版本跨度' , '{0}' , '0' , '0：3个月内、1：6个月内、2：6个月以上' )
                                                        END
                                                        ELSE
                                                        BEGIN
	                                                        UPDATE dbo.SysSetting SET Value = '{0}' WHERE Id = 'System_Version_Span'
                                                        END", subNum);
                    builder.Append(cmdStr);
                    MiscBiz.Proxy.ExecuteSQL(builder);
                }
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
            // Also true when NewUpgradeDb found no script to run.
            return true;
        }


        /// <summary>
        /// 根据版本号升级数据库
        /// </summary>
        /// <param name="upgradeSqlFolder">升级脚本目录</param>
        /// <param name="appVersion">程序版本号</param>
        /// <param name="dbVersion">数据库版本号</param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public static bool NewUpgradeDb(string upgradeSqlFolder, string appVersion, string dbVersion, ref string errMsg)
        {
            //防止传入的版本有中括号加上去的
            if (appVersion.IndexOf("[") >= 0)
            { 
                // Keeps only the text before the first [, e.g. V21.0.10.20211102[x] becomes
                // V21.0.10.20211102.
                appVersion = appVersion.Substring(0, appVersion.IndexOf("["));
            }
            if (dbVersion.IndexOf("[") >= 0)
            { 
                dbVersion = dbVersion.Substring(0, dbVersion.IndexOf("["));
            }
            // Segments 1 and 2 of each split (0 and 10 in V21.0.10.20211102) drive every
            // comparison below. The leading V segment and the date segment are never compared.
            string[] appVersions = appVersion.Split('.');
            string[] dbVersions = dbVersion.Split('.');
            // throwEx is false, so an unrecognized format returns 3 and is reported through errMsg
            // instead of throwing.
            if (GetFormatOrder(appVersion, false) != 2) 
            {
                errMsg = string.Format("程序版本({0})不能识别。", appVersion);
                return false;
            }
            if (GetFormatOrder(dbVersion, false) != 2)
            {
                errMsg = string.Format("数据库版本({0})不能识别。", dbVersion);
                return false;
            }
            //如果数据库的版本号比程序启动的版本还大，则不能升级
            if (BaseUtil.VarToInt(dbVersions[1]) > BaseUtil.VarToInt(appVersions[1])
                || (BaseUtil.VarToInt(dbVersions[1]) == BaseUtil.VarToInt(appVersions[1]) && BaseUtil.VarToInt(dbVersions[2]) > BaseUtil.VarToInt(appVersions[2])))
            {
                // Database V21.3.0.x against program V21.2.9.x is refused because 3 > 2. Database
                // V21.2.9.x against program V21.2.9.y passes because dates are ignored.
                errMsg = string.Format("数据库版本大于程序版本，请在经销商社区产品更新包中下载最新的升级包进行升级。", dbVersion);
                return false;
            }

            DirectoryInfo dir = new DirectoryInfo(upgradeSqlFolder);
            // Only names that split into exactly five dot-separated parts are taken, e.g.
            // V21.2.5.20220101.sql. They are sorted by the integer value of the second segment and
            // then the third, so the scripts run in ascending order.
            FileInfo[] files = dir.GetFiles("*.sql").Where(t => t.Name.Split('.').Count() == 5).OrderBy(t => BaseUtil.VarToInt(t.Name.Split('.')[1])).ThenBy(t => BaseUtil.VarToInt(t.Name.Split('.')[2])).ToArray();
            foreach (var f in files)
            {
                string dbUpName = f.Name.Replace("[", "").Replace("]", "").Replace(".sql", "");
                if (GetFormatOrder(dbUpName, false) == 1) //兼容低版本（此步骤只适用于有小数点分割的版本）
                {
                    continue;
                }
                // Requires a V, two digits and three more dot-separated numbers, without
                // anchoring; a name that fails is skipped without any message.
                string formatMonth = @"[V]\d\d[.]\d+[.]\d+[.]\d+";
                Regex regex = new Regex(formatMonth, RegexOptions.Compiled | RegexOptions.IgnoreCase);
                Match matched = regex.Match(dbUpName.Replace(".sql", ""));
                if (matched.Success)
                {
                    int p = dbUpName.IndexOf('.');
                    string dataName = dbUpName.Substring(0, p);
                    string[] dbUpVersions = dbUpName.Replace(".sql", "").Split('.');
                    //大于数据库当前的而且小于或等于程序启动的
                    if (BaseUtil.VarToInt(dbVersions[1]) < BaseUtil.VarToInt(dbUpVersions[1])
                        || (BaseUtil.VarToInt(dbVersions[1]) == BaseUtil.VarToInt(dbUpVersions[1]) && BaseUtil.VarToInt(dbVersions[2]) < BaseUtil.VarToInt(dbUpVersions[2])))
                    {
                        // A script runs when its (second, third) pair is above the database's pair
                        // and no higher than the program's. With database V21.1.3.x and program
                        // V21.2.5.x, scripts 1.4, 2.0 and 2.5 run while 1.3 and 2.6 are skipped;
                        // scripts that share a pair but differ in date are all run or all skipped.
                        if ((BaseUtil.VarToInt(dbUpVersions[1]) < BaseUtil.VarToInt(appVersions[1]))
                            || (BaseUtil.VarToInt(dbUpVersions[1]) == BaseUtil.VarToInt(appVersions[1]) && BaseUtil.VarToInt(dbUpVersions[2]) <= BaseUtil.VarToInt(appVersions[2])))
                        {
                            MiscBiz.Proxy.ExcuteSqlFile(f);
                            // The cache is dropped after each script, so the next script and later
                            // reads see settings the script changed.
                            SysSettingBiz.InValidateCache();
                        }
                    }
                }
            }
            // True even when no script matched.
            return true;
        }

        /// <summary>
        /// 获取字符型版本号格式
        /// </summary>
        /// <param name="versionNo"></param>
        /// <returns></returns>
        public static int GetFormatOrder(string versionNo, bool throwEx = true)
        {
            //  格式一如: V13.1603.01.01.03
            if (System.Text.RegularExpressions.Regex.IsMatch(versionNo, "V[0-9]{2}\\.[1-9][0-9]{3}\\.[0-9]{2}\\.[0-9]{2}\\.[0-9]{2}$"))
            {
                // The pattern is matched only at the end of the string, so text before the V is
                // allowed. Format one needs a four-digit second segment that does not start with 0
                // and two digits in each of the last three segments.
                return 1;
            }
            //  格式二如: V13.0.10.20211102
            if (System.Text.RegularExpressions.Regex.IsMatch(versionNo, "V[0-9]{2}\\.[0-9]+\\.[0-9]+\\.[1-9][0-9]{7}$"))
            {
                // Format two needs an eight-digit last segment that does not start with 0, while
                // the two middle segments may have any number of digits.
                return 2;
            }
            // With throwEx false, unrecognized strings return 3; with the default of true, they
            // throw.
            if (!throwEx)
            {
                return 3;
            }
            throw new Exception("意外的版本号格式");
        }
    }
}
