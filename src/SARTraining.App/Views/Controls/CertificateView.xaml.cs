/*
 * Code-behind for a user control defined in markup; it only loads its XAML.
 */
namespace SARTraining.App.Views.Controls;

public partial class CertificateView : System.Windows.Controls.UserControl
{
    public CertificateView() => InitializeComponent();
}
