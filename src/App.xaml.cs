/*
 * Runs the WPF startup as a single instance: only the process that owns the named mutex shows the
 * login dialog, then the main window if login returns true, and shuts down once that window
 * closes; any other launch shuts down at once.
 */
using Quartz;
using Quartz.Impl;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows;
using BrineRex.DataAccess;
using BrineRex.Model;

namespace BrineRex
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private static Mutex mutex;
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                string exeName = "OnlyOne";
                mutex = new Mutex(true, exeName);    //如果获取初始化应用程序的互斥锁的所有权
                // A zero timeout makes WaitOne return immediately, and it fails when another
                // process already holds the mutex.
                if (mutex.WaitOne(0, false))
                {
                    base.OnStartup(e);
                    if (new View.LoginView().ShowDialog() == true)
                    {
                        new MainView().ShowDialog();
                    }
                    Current.Shutdown();
                }
                else
                {
                    Shutdown();
                }
            }
            catch (Exception es)
            {
                throw es;
            }
        }
    }
}
