using Quartz;
using Quartz.Impl;
using BrineRex.Common;

namespace BrineRex.ViewModel
{
    public class MainViewModel : NotifyBase
    {
        /// <summary>
        /// The one scheduler of the process, started when the class is first used, so pages can
        /// schedule and delete SMS jobs.
        /// </summary>
        public static IScheduler scheduler = StartScheduler();

        private static IScheduler StartScheduler()
        {
            IScheduler started = new StdSchedulerFactory().GetScheduler().Result;
            started.Start().Wait();
            return started;
        }
    }
}
