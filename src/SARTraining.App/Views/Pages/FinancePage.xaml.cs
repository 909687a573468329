/*
 * Finance view that loads its markup, then sets the supplied FinanceViewModel as the DataContext
 * for its bindings.
 */
using System.Windows.Controls;

namespace SARTraining.App.Views.Pages;

using SARTraining.App.ViewModels;

public partial class FinancePage : Page
{
    public FinancePage(FinanceViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
