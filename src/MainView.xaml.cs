using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrineRex.ViewModel;

namespace BrineRex
{
    /// <summary>
    /// MainView.xaml 的交互逻辑
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
            MainViewModel mainViewModel = new MainViewModel();
            this.DataContext = mainViewModel;
        }
        /// <summary>
        /// The window has no system title bar, so either dark or light border area starts a drag.
        /// </summary>
        private void WinMove_LeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //判断左键是否按下
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                //移动窗体
                this.DragMove();
            }
        }

        #region 窗体操作
        /// <summary>
        /// 最小化窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_WindowMinimize(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// 窗体还原
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_WindowRestore(object sender, RoutedEventArgs e)
        {
            // Toggles between maximized and normal; a minimized window becomes maximized.
            this.WindowState = this.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }
        /// <summary>
        /// 关闭窗口实例
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_WindowClose(object sender, RoutedEventArgs e)
        {
            // Closing returns from ShowDialog in App, which then shuts the application down.
            this.Close();
        }
        #endregion
    }
}
