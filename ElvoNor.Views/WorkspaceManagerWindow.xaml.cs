using System.Windows;

namespace ElvoNor.Views
{
    /// <summary>Interaction logic for WorkspaceManagerWindow.xaml</summary>
    public partial class WorkspaceManagerWindow : Window
    {
        /// <summary>
        /// No control exists until InitializeComponent has loaded the window's XAML.
        /// </summary>
        public WorkspaceManagerWindow()
        {
            InitializeComponent();
        }
    }
}
