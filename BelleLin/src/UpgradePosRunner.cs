using System;
using System.Collections.Generic;
using System.Linq;
using MiraRen;

namespace BelleLin
{
    /// <summary>
    /// Runs the POS upgrade steps of this assembly (the Upgrade_V10_* classes under
    /// UpgradeHelperBase and UpgradeHelperSale) in the order of their FileVersionNumber on the local
    /// databases. Steps named by date (Upgrade_V10_yyyyMMddNN, version V10.yyyy.MM.dd.NN) come
    /// first, then the steps named by version (Upgrade_V10_major_minor_yyyyMMdd, version
    /// V10.major.minor.yyyyMMdd), as the back office orders its scripts. After the steps of one
    /// version have run, that version is stored in SysSetting System_Version_SQL; steps at or below
    /// the stored version are skipped.
    /// </summary>
    public static class UpgradePosRunner
    {
        /// <summary>
        /// Runs the steps newer than the stored version and returns the versions run, in order. A
        /// failing step stops the run; its version is not stored.
        /// </summary>
        public static List<string> Run()
        {
            SQLiteHelper.CreateConnectionString_Base();
            long[] stored = VersionKey(new SysSettingDao().Load("System_Version_SQL").Value);
            List<string> done = new List<string>();
            var versions = typeof(UpgradePosRunner).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && t.Name.StartsWith("Upgrade_V10_")
                    && (typeof(UpgradeHelperBase).IsAssignableFrom(t) || typeof(UpgradeHelperSale).IsAssignableFrom(t)))
                .Select(t => Activator.CreateInstance(t, true))
                .GroupBy(step => step is UpgradeHelperBase ? ((UpgradeHelperBase)step).FileVersionNumber : ((UpgradeHelperSale)step).FileVersionNumber)
                .OrderBy(g => VersionKey(g.Key), KeyComparer.Instance);
            foreach (var group in versions)
            {
                if (KeyComparer.Instance.Compare(VersionKey(group.Key), stored) <= 0)
                {
                    continue;
                }
                // The base database step of a version runs before the sales database step.
                foreach (object instance in group.OrderBy(step => step is UpgradeHelperBase ? 0 : 1))
                {
                    UpgradeHelperBase baseStep = instance as UpgradeHelperBase;
                    if (baseStep != null)
                    {
                        baseStep.UpgradePos(group.Key);
                    }
                    else
                    {
                        ((UpgradeHelperSale)instance).UpgradePos(group.Key);
                    }
                }
                UpgradeHelperBase.UpgradePosVersion(group.Key);
                done.Add(group.Key);
            }
            return done;
        }

        /// <summary>
        /// Sort key of a version: {0, yyyyMMddNN} for a dated one, {1, major, minor, date} for the
        /// newer ones; an empty or unreadable version sorts before all.
        /// </summary>
        private static long[] VersionKey(string version)
        {
            string[] parts = (version ?? "").Replace("[", "").Replace("]", "").Trim().Split('.');
            long[] numbers = new long[parts.Length - 1];
            for (int i = 1; i < parts.Length; i++)
            {
                if (!long.TryParse(parts[i], out numbers[i - 1]))
                {
                    return new long[0];
                }
            }
            if (numbers.Length == 4 && numbers[0] > 2000)
            {
                return new long[] { 0, long.Parse(string.Join("", parts.Skip(1))) };
            }
            return numbers.Length == 0 ? numbers : new long[] { 1 }.Concat(numbers).ToArray();
        }

        private class KeyComparer : IComparer<long[]>
        {
            public static readonly KeyComparer Instance = new KeyComparer();

            public int Compare(long[] x, long[] y)
            {
                for (int i = 0; i < Math.Min(x.Length, y.Length); i++)
                {
                    if (x[i] != y[i])
                    {
                        return x[i].CompareTo(y[i]);
                    }
                }
                return x.Length.CompareTo(y.Length);
            }
        }
    }
}
