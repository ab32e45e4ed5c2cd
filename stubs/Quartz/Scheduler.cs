// Replacement for Quartz.NET 2.x's scheduler (2.x is not served): IScheduler as 025 calls it and
// StdSchedulerFactory, which, like Quartz's default repository, hands every caller the one default
// scheduler. A background thread sleeps until the next cron time, then runs each due job on the
// thread pool in a new instance of its class; a job's exception is logged and the schedule goes on.
// Times are in the machine's local time zone; a firing missed (clock jump, busy thread) runs once.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Quartz
{
    public interface IScheduler
    {
        DateTimeOffset ScheduleJob(IJobDetail jobDetail, ITrigger trigger);

        void Start();

        void ResumeAll();

        bool DeleteJob(JobKey jobKey);
    }

    public interface ISchedulerFactory
    {
        IScheduler GetScheduler();
    }
}

namespace Quartz.Impl
{
    public class StdSchedulerFactory : ISchedulerFactory
    {
        private static readonly IScheduler DefaultScheduler = new CronScheduler();

        public IScheduler GetScheduler()
        {
            return DefaultScheduler;
        }
    }

    internal sealed class CronScheduler : IScheduler
    {
        private readonly object sync = new object();
        private readonly Dictionary<JobKey, Entry> jobs = new Dictionary<JobKey, Entry>();
        private Thread thread;

        public DateTimeOffset ScheduleJob(IJobDetail jobDetail, ITrigger trigger)
        {
            var cron = (CronTrigger)trigger;
            lock (sync)
            {
                if (jobs.ContainsKey(jobDetail.Key))
                {
                    // Quartz.NET reports a job or trigger key that is already stored with
                    // ObjectAlreadyExistsException, a SchedulerException. This stub throws
                    // InvalidOperationException instead, so a catch of SchedulerException does not
                    // catch it.
                    throw new InvalidOperationException("Unable to store Job: '" + jobDetail.Key + "', because one already exists with this identification.");
                }
                if (jobs.Values.Any(e => e.Trigger.Key == cron.Key))
                {
                    throw new InvalidOperationException("Unable to store Trigger: '" + cron.Key + "', because one already exists with this identification.");
                }
                cron.NextFire = cron.Expression.GetNextOccurrence(DateTimeOffset.Now, TimeZoneInfo.Local);
                if (cron.NextFire == null)
                {
                    // Quartz.NET reports a trigger that will never fire with a SchedulerException,
                    // while this stub throws InvalidOperationException.
                    throw new InvalidOperationException("Based on configured schedule, the given trigger '" + cron.Key + "' will never fire.");
                }
                jobs.Add(jobDetail.Key, new Entry { Job = jobDetail, Trigger = cron });
                Monitor.PulseAll(sync);
                return cron.NextFire.Value;
            }
        }

        public void Start()
        {
            lock (sync)
            {
                if (thread == null)
                {
                    thread = new Thread(Run) { IsBackground = true, Name = "QuartzScheduler" };
                    thread.Start();
                }
            }
        }

        /// <summary>Nothing pauses a trigger in this scheduler, so every trigger is already running.</summary>
        public void ResumeAll()
        {
        }

        public bool DeleteJob(JobKey jobKey)
        {
            lock (sync)
            {
                return jobs.Remove(jobKey);
            }
        }

        private void Run()
        {
            lock (sync)
            {
                while (true)
                {
                    DateTimeOffset now = DateTimeOffset.Now;
                    foreach (Entry entry in jobs.Values.Where(e => e.Trigger.NextFire <= now).ToList())
                    {
                        entry.Trigger.NextFire = entry.Trigger.Expression.GetNextOccurrence(now, TimeZoneInfo.Local);
                        // Due jobs run on the .NET thread pool, not on a fixed set of Quartz
                        // worker threads, so Quartz's thread count does not limit how many jobs
                        // run at once here.
                        ThreadPool.QueueUserWorkItem(_ => Execute(entry));
                    }
                    DateTimeOffset next = jobs.Values.Select(e => e.Trigger.NextFire ?? DateTimeOffset.MaxValue)
                        .DefaultIfEmpty(DateTimeOffset.MaxValue).Min();
                    TimeSpan wait = next == DateTimeOffset.MaxValue ? TimeSpan.FromMinutes(1) : next - DateTimeOffset.Now;
                    Monitor.Wait(sync, wait < TimeSpan.Zero ? TimeSpan.Zero : wait > TimeSpan.FromMinutes(1) ? TimeSpan.FromMinutes(1) : wait);
                }
            }
        }

        private static void Execute(Entry entry)
        {
            bool serial = entry.Job.JobType.IsDefined(typeof(DisallowConcurrentExecutionAttribute), true);
            if (serial)
            {
                Monitor.Enter(entry);
            }
            try
            {
                var job = (IJob)Activator.CreateInstance(entry.Job.JobType);
                job.Execute(new JobExecutionContext());
            }
            catch (Exception ex)
            {
                Trace.TraceError("Job " + entry.Job.Key + " threw an unhandled exception: " + ex);
            }
            finally
            {
                if (serial)
                {
                    Monitor.Exit(entry);
                }
            }
        }

        private sealed class Entry
        {
            public IJobDetail Job;
            public CronTrigger Trigger;
        }

        private sealed class JobExecutionContext : IJobExecutionContext
        {
        }
    }
}
