/*
 * Reads application settings from the web config's appSettings section by fixed key names and
 * returns them as strings, flags or an environment type. Each getter reads
 * ConfigurationManager.AppSettings on every call, so nothing is cached, and each passes the raw
 * value through BaseUtil.VarToStr before using it. The boolean getters compare that result with
 * "true" using ==, which is case-sensitive, so a setting of "True" reads as false.
 */
using ZalvoRa.Core;
using System;
using System.Configuration;
using System.Web;

namespace PelmeRa.Web
{
    public class CustomWebConfigRetriever
    {
        public const string ENV_TYPE = "env_type";
        public const string LOGIN_TITLE = "login_title";
        public const string INDEX_TITLE = "index_title";
        public const string LOGOUT_URL = "logout_url";
        public const string RUNNING_ON_QUANEREL = "running_on_quanerel";
        public const string SAAS = "SAAS";
        public const string CityPlatForm = "CityPlatForm";
        public const string Organno = "Organno";
        public static string domeOrTrialStr = "";

        /// <summary>
        /// Maps the setting text to an EnvType. Only exact lower-case "trial" and "demo" match;
        /// anything else, including null or "Demo", falls to the default branch and stays Prod.
        /// </summary>
        public static EnvType GetEnvType(string envTypeInSetting)
        {
            EnvType result = EnvType.Prod;
            switch (envTypeInSetting)
            {
                case "trial":
                    result = EnvType.Trial;
                    break;
                case "demo":
                    result = EnvType.Demo;
                    break;
                default:
                    break;
            }
            return result;
        }

        public static string GetLoginTitle()
        {
            return BaseUtil.VarToStr(ConfigurationManager.AppSettings[CustomWebConfigRetriever.LOGIN_TITLE]);
        }

        public static string GetIndexTitle()
        {
            return BaseUtil.VarToStr(ConfigurationManager.AppSettings[CustomWebConfigRetriever.INDEX_TITLE]);
        }

        public static string GetLogoutUrl()
        {
            return BaseUtil.VarToStr(ConfigurationManager.AppSettings[CustomWebConfigRetriever.LOGOUT_URL]);
        }
        public static bool GetRunningOnQuanerel()
        {
            return BaseUtil.VarToStr(ConfigurationManager.AppSettings[CustomWebConfigRetriever.RUNNING_ON_QUANEREL])=="true";
        }
        /// <summary>
        /// Reads the env_type key itself rather than going through GetEnvType. It lower-cases the
        /// value first, so "DEMO" counts here while GetEnvType would return Prod for it.
        /// </summary>
        public static bool GetAppIsDemoEnvOnQuanerel()
        {
            return BaseUtil.VarToStr(ConfigurationManager.AppSettings[CustomWebConfigRetriever.ENV_TYPE]).ToLower() == "demo";
        }
        //判断是否SAAS
        public static bool GetSAAS()
        {
            return BaseUtil.VarToStr(ConfigurationManager.AppSettings[CustomWebConfigRetriever.SAAS])=="true";
        }
        //判断是否智慧城市
        public static bool AppIsCityPaltForm()
        {
            return BaseUtil.VarToStr(ConfigurationManager.AppSettings[CustomWebConfigRetriever.CityPlatForm]) == "true";
        }

        public static string GetOrganno()
        {
            return BaseUtil.VarToStr(ConfigurationManager.AppSettings[CustomWebConfigRetriever.Organno]);
        }
        /// <summary>
        /// Builds on GetOrganno, so an absent key and an empty value both give false.
        /// </summary>
        public static bool IsDeployOrganno()
        {
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(GetOrganno()));
        }
    }
}
