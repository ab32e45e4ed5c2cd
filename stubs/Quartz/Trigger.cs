// Replacement for Quartz.NET 2.x's cron triggers (2.x is not served): TriggerBuilder and
// CronScheduleBuilder. A Quartz cron expression (seconds, minutes, hours, day of month, month,
// day of week with 1 = Sunday, optional year) is turned into Cronos's format with seconds, where
// Sunday is 0; Cronos reads '?', 'L', 'W' and '#' as Quartz does.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Cronos;

namespace Quartz
{
    public interface ITrigger
    {
    }

    public interface IScheduleBuilder
    {
    }

    public class CronScheduleBuilder : IScheduleBuilder
    {
        internal readonly CronExpression Expression;

        private CronScheduleBuilder(string quartzExpression)
        {
            string[] fields = quartzExpression.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length == 7 && fields[6] == "*")
            {
                fields = fields.Take(6).ToArray();
            }
            if (fields.Length != 6)
            {
                throw new FormatException("Unsupported cron expression: " + quartzExpression);
            }
            // Day-of-week numbers move down by one (a step after '/' and the week after '#' stay).
            fields[5] = Regex.Replace(fields[5], @"(?<![/#\d])[1-7](?!\d)", m => (int.Parse(m.Value) - 1).ToString());
            Expression = CronExpression.Parse(string.Join(" ", fields), CronFormat.IncludeSeconds);
        }

        public static CronScheduleBuilder CronSchedule(string cronExpression)
        {
            return new CronScheduleBuilder(cronExpression);
        }

        public static CronScheduleBuilder DailyAtHourAndMinute(int hour, int minute)
        {
            if (hour < 0 || hour > 23 || minute < 0 || minute > 59)
            {
                throw new ArgumentException("Invalid hour or minute: " + hour + ":" + minute);
            }
            return new CronScheduleBuilder(string.Format("0 {0} {1} ? * *", minute, hour));
        }
    }

    public class TriggerBuilder
    {
        private string name;
        private string group;
        private CronScheduleBuilder schedule;

        private TriggerBuilder()
        {
        }

        public static TriggerBuilder Create()
        {
            return new TriggerBuilder();
        }

        public TriggerBuilder WithIdentity(string name, string group)
        {
            this.name = name;
            this.group = group;
            return this;
        }

        public TriggerBuilder WithCronSchedule(string cronExpression)
        {
            return WithSchedule(CronScheduleBuilder.CronSchedule(cronExpression));
        }

        public TriggerBuilder WithSchedule(IScheduleBuilder scheduleBuilder)
        {
            schedule = (CronScheduleBuilder)scheduleBuilder;
            return this;
        }

        public ITrigger Build()
        {
            if (schedule == null)
            {
                throw new InvalidOperationException("The trigger has no schedule.");
            }
            return new CronTrigger { Key = (group ?? "DEFAULT") + "." + (name ?? Guid.NewGuid().ToString()), Expression = schedule.Expression };
        }
    }

    internal sealed class CronTrigger : ITrigger
    {
        public string Key;
        public CronExpression Expression;
        public DateTimeOffset? NextFire;
    }
}
