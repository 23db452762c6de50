/*
 * Gives the settings page four commands that are always enabled. Each one creates a fresh dialog
 * view and shows it in the DialogHost named RootDialog. The work and the closing happen inside the
 * shown dialog, for example EmptyOutBoxViewModel, which closes the host with true. The awaited
 * result is not read here.
 */
using System;
using BrineRex.Common;
using BrineRex.View;
using MaterialDesignThemes.Wpf;

namespace BrineRex.ViewModel
{
    /// <summary>
    /// Opens the password-guarded dialogs of the settings page over the main window.
    /// </summary>
    public class SettingsViewModel : NotifyBase
    {
        public CommandBase OpenChangePasswordWindowCommand { get; set; }
        public CommandBase OpenEmptyContactWindowCommand { get; set; }
        public CommandBase OpenEmptyInBoxWindowCommand { get; set; }
        public CommandBase OpenEmptyOutBoxWindowCommand { get; set; }

        public SettingsViewModel()
        {
            OpenChangePasswordWindowCommand = new CommandBase();
            OpenChangePasswordWindowCommand.DoExecute = new Action<object>(DoOpenChangePasswordWindow);
            // Always true, so the button is never disabled.
            OpenChangePasswordWindowCommand.DoCanExecute = delegate (object o) { return true; };

            OpenEmptyContactWindowCommand = new CommandBase();
            OpenEmptyContactWindowCommand.DoExecute = new Action<object>(DoOpenEmptyContactWindow);
            OpenEmptyContactWindowCommand.DoCanExecute = delegate (object o) { return true; };

            OpenEmptyInBoxWindowCommand = new CommandBase();
            OpenEmptyInBoxWindowCommand.DoExecute = new Action<object>(DoOpenEmptyInBoxWindow);
            OpenEmptyInBoxWindowCommand.DoCanExecute = delegate (object o) { return true; };

            OpenEmptyOutBoxWindowCommand = new CommandBase();
            OpenEmptyOutBoxWindowCommand.DoExecute = new Action<object>(DoOpenEmptyOutBoxWindow);
            OpenEmptyOutBoxWindowCommand.DoCanExecute = delegate (object o) { return true; };
        }

        public async void DoOpenChangePasswordWindow(object o)
        {
            var view = new ChangePasswordView();
            // The await completes when the dialog closes; a new view each time means nothing
            // carries over between openings.
            var result = await DialogHost.Show(view, "RootDialog");
        }

        public async void DoOpenEmptyContactWindow(object o)
        {
            var view = new EmptyContactView();
            var result = await DialogHost.Show(view, "RootDialog");
        }

        public async void DoOpenEmptyInBoxWindow(object o)
        {
            var view = new EmptyInBoxView();
            var result = await DialogHost.Show(view, "RootDialog");
        }

        public async void DoOpenEmptyOutBoxWindow(object o)
        {
            var view = new EmptyOutBoxView();
            var result = await DialogHost.Show(view, "RootDialog");
        }
    }
}
