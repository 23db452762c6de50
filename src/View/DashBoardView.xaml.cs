namespace BrineRex.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DashBoardView.xaml.
    /// </summary>
    public partial class DashBoardView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DashBoardView"/> class.
        /// </summary>
        public DashBoardView()
        {
            // Loads the layout from DashBoardView.xaml; without this call the panel stays empty.
            this.InitializeComponent();
        }
    }
}
