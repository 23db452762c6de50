/*
 * Settings view that creates its model on construction, binds it and publishes it through a static
 * field.
 */
using System.Windows.Controls;
using BrineRex.ViewModel;

namespace BrineRex.View
{
    /// <summary>
    /// SettingsView.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsView : UserControl
    {
        public static SettingsViewModel settingsViewModel;
        public SettingsView()
        {
            InitializeComponent();
            settingsViewModel = new SettingsViewModel();
            this.DataContext = settingsViewModel;
        }
    }
}
