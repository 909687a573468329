/*
 * Loads its XAML, then makes the supplied MemberEditorViewModel the DataContext its bindings read.
 */
using System.Windows.Controls;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views.Pages;

public partial class MemberEditorPage : Page
{
    public MemberEditorPage(MemberEditorViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
