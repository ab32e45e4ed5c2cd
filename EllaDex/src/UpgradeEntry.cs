using System.Collections.Generic;
using ElleRio.Upgrade.BaseInfo;

namespace EllaDex
{
    /// <summary>
    /// 升级信息: the server's version info, where the packages were put, and for each package
    /// downloaded (local path) the folder it was unpacked into ("" until it is).
    /// </summary>
    public class UpgradeEntry
    {
        public UpgradeEntry()
        {
            DictPackPath = new Dictionary<string, string>();
        }

        public ServerInfo ServerInfo { get; set; }

        public string ExtractRootDirPath { get; set; }

        public Dictionary<string, string> DictPackPath { get; private set; }
    }
}
