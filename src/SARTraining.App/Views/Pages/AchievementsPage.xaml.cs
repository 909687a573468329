/*
 * Shows the achievements page, with its bindings resolved against the injected view model.
 */
using System.Windows.Controls;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views.Pages;

public partial class AchievementsPage : Page
{
    public AchievementsPage(AchievementsViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
