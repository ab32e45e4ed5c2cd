// Stand-in for Microsoft.Web.Administration, IIS 7+'s configuration API (IIS is a host that is not
// here): the members 036 WebShopInstaller calls. The application pools live in this process instead
// of applicationHost.config; every ServerManager sees the same pools, and changes are in place at once.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public enum ProcessModelIdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4
    }

    public enum ManagedPipelineMode
    {
        Integrated = 0,
        Classic = 1
    }

    public class ServerManager : IDisposable
    {
        private static readonly ApplicationPoolCollection Pools = new ApplicationPoolCollection();

        /// <summary>
        /// serverName is ignored: any name, remote or local, gives the same in-process pools.
        /// </summary>
        public static ServerManager OpenRemote(string serverName)
        {
            return new ServerManager();
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get { return Pools; }
        }

        public void CommitChanges()
        {
        }

        public void Dispose()
        {
        }
    }

    public class ApplicationPoolCollection : IEnumerable<ApplicationPool>
    {
        private readonly List<ApplicationPool> pools = new List<ApplicationPool>();

        public ApplicationPool Add(string name)
        {
            lock (pools)
            {
                if (pools.Exists(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
                    throw new InvalidOperationException("Cannot add duplicate collection entry of type 'add' with unique key attribute 'name' set to '" + name + "'");
                var pool = new ApplicationPool { Name = name };
                pools.Add(pool);
                return pool;
            }
        }

        public IEnumerator<ApplicationPool> GetEnumerator()
        {
            lock (pools)
                return new List<ApplicationPool>(pools).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ApplicationPool
    {
        public ApplicationPool()
        {
            // ProcessModel.IdentityType starts at LocalSystem, the enum's zero, while IIS gives a
            // new pool the default identity set in its configuration.
            ProcessModel = new ApplicationPoolProcessModel();
            Recycling = new ApplicationPoolRecycling();
            // This default is fixed here; in IIS a new pool takes its defaults from the server's
            // applicationPoolDefaults.
            ManagedRuntimeVersion = "v4.0";
        }

        public string Name { get; set; }
        public ApplicationPoolProcessModel ProcessModel { get; private set; }
        public ManagedPipelineMode ManagedPipelineMode { get; set; }
        public string ManagedRuntimeVersion { get; set; }
        public ApplicationPoolRecycling Recycling { get; private set; }
    }

    public class ApplicationPoolProcessModel
    {
        public ProcessModelIdentityType IdentityType { get; set; }
    }

    public class ApplicationPoolRecycling
    {
        public ApplicationPoolRecycling()
        {
            PeriodicRestart = new ApplicationPoolPeriodicRestart();
        }

        public ApplicationPoolPeriodicRestart PeriodicRestart { get; private set; }
    }

    public class ApplicationPoolPeriodicRestart
    {
        public ApplicationPoolPeriodicRestart()
        {
            Schedule = new ScheduleCollection();
        }

        public ScheduleCollection Schedule { get; private set; }
    }

    /// <summary>The times of day at which the pool is recycled.</summary>
    public class ScheduleCollection : List<TimeSpan>
    {
    }
}
