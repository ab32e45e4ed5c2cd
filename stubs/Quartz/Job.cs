// Replacement for Quartz.NET 2.x's job types (2.x is not served): IJob with its synchronous
// Execute, the job key, JobBuilder and the DisallowConcurrentExecution mark, as 025's jobs use them.
using System;

namespace Quartz
{
    public interface IJob
    {
        void Execute(IJobExecutionContext context);
    }

    /// <summary>What a running job is handed; 025's jobs read nothing from it.</summary>
    public interface IJobExecutionContext
    {
    }

    public interface IJobDetail
    {
        JobKey Key { get; }

        Type JobType { get; }
    }

    /// <summary>Runs of one job with this mark never overlap: a firing waits for the run before it.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowConcurrentExecutionAttribute : Attribute
    {
    }

    public sealed class JobKey
    {
        public JobKey(string name, string group)
        {
            Name = name;
            Group = group ?? "DEFAULT";
        }

        public string Name { get; private set; }

        public string Group { get; private set; }

        public static JobKey Create(string name, string group)
        {
            return new JobKey(name, group);
        }

        public override bool Equals(object obj)
        {
            var other = obj as JobKey;
            return other != null && other.Name == Name && other.Group == Group;
        }

        public override int GetHashCode()
        {
            return (Group + "." + Name).GetHashCode();
        }

        public override string ToString()
        {
            return Group + "." + Name;
        }
    }

    public class JobBuilder
    {
        private readonly Type jobType;
        private JobKey key;

        private JobBuilder(Type jobType)
        {
            this.jobType = jobType;
        }

        public static JobBuilder Create<T>() where T : IJob
        {
            return new JobBuilder(typeof(T));
        }

        public JobBuilder WithIdentity(string name, string group)
        {
            key = new JobKey(name, group);
            return this;
        }

        public IJobDetail Build()
        {
            return new JobDetail { Key = key ?? new JobKey(Guid.NewGuid().ToString(), null), JobType = jobType };
        }

        private sealed class JobDetail : IJobDetail
        {
            public JobKey Key { get; set; }

            public Type JobType { get; set; }
        }
    }
}
