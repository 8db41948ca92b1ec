using System.Windows.Controls;

namespace ElvoNor.Views
{
    /// <summary>Interaction logic for ProgressOverlay.xaml</summary>
    public partial class ProgressOverlay : UserControl
    {
        /// <summary>
        /// No control exists until InitializeComponent has loaded the control's XAML.
        /// </summary>
        public ProgressOverlay()
        {
            InitializeComponent();
        }
    }
}
