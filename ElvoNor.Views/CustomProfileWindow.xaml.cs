using System.Windows;

namespace ElvoNor.Views
{
    /// <summary>Interaction logic for CustomProfileWindow.xaml</summary>
    public partial class CustomProfileWindow : Window
    {
        /// <summary>
        /// No control exists until InitializeComponent has loaded the window's XAML.
        /// </summary>
        public CustomProfileWindow()
        {
            InitializeComponent();
        }
    }
}
