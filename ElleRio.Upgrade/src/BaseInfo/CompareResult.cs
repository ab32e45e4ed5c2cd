/*
 * Pairs an upgrade-exists flag with the version that comparison selected.
 */
using System;

namespace ElleRio.Upgrade.BaseInfo
{
    public class CompareResult
    {
        public bool Result { get; set; }

        public string Version { get; set; }
    }
}
