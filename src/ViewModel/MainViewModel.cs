using System;
using Quartz;
using Quartz.Impl;
using BrineRex.Common;
using BrineRex.View;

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

        private object _CurrentView;
        /// <summary>
        /// The page shown in the main window's content area.
        /// </summary>
        public object CurrentView
        {
            get { return _CurrentView; }
            set
            {
                if (_CurrentView != value)
                {
                    _CurrentView = value;
                    DoNotify("CurrentView");
                }
            }
        }

        public CommandBase NavigateCommand { get; set; }

        public MainViewModel()
        {
            NavigateCommand = new CommandBase();
            NavigateCommand.DoExecute = new Action<object>(DoNavigate);
            NavigateCommand.DoCanExecute = delegate (object o) { return true; };
        }

        /// <summary>
        /// Shows a newly created page named by the parameter, the CommandParameter of a side
        /// button ("Devices", "SendSMS", ...) or "DashBoard" for the start page.
        /// </summary>
        public void DoNavigate(object o)
        {
            CurrentView = CreatePage(o.ToString());
        }

        private static object CreatePage(string name)
        {
            switch (name)
            {
                case "Devices":
                    return new DevicesView();
                case "SendSMS":
                    return new SendSMSView();
                case "ScheduledSMS":
                    return new ScheduledSMSView();
                case "RepetitiveSMS":
                    return new RepetitiveSMSView();
                case "Inbox":
                    return new InboxView();
                case "Outbox":
                    return new OutboxView();
                case "Contacts":
                    return new ContactsView();
                case "ContactsGroup":
                    return new ContactsGroupView();
                case "Settings":
                    return new SettingsView();
                default:
                    return new DashBoardView();
            }
        }
    }
}
