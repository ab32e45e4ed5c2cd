/*
 * Holds the auth service address, read once from the AuthAddr app setting when the class is first
 * used.
 */
using BelneFen;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Params;
using PelmeRa.Web.Auth.Evtatix.Model;
using Newtonsoft.Json;
using System.Configuration;
using ZalvoRa.Core;


namespace PelmeRa.Web.Auth.Evtatix
{
    public static class EvtatixAuthPlat
    {
        public static string ulr = ConfigurationManager.AppSettings["AuthAddr"];
    }
}
