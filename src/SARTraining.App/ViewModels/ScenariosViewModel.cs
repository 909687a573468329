using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// Scenario training: pick a scenario, read its situation and facts, make a choice and read the
/// feedback for it.
/// </summary>
public partial class ScenariosViewModel : ObservableObject
{
    public ScenariosViewModel(IScenarioService scenarios)
    {
        Scenarios = new ObservableCollection<Scenario>(scenarios.GetScenarios());
        SelectedScenario = Scenarios.FirstOrDefault();
    }

    public ObservableCollection<Scenario> Scenarios { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasScenario))]
    private Scenario? _selectedScenario;

    /// <summary>The choice made for the selected scenario; null until one is made.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasChosen), nameof(Feedback), nameof(ChoseRecommended), nameof(ResultLabel))]
    private ScenarioChoice? _chosenChoice;

    public bool HasScenario => SelectedScenario is not null;
    public bool HasChosen => ChosenChoice is not null;
    public string Feedback => ChosenChoice?.Feedback ?? string.Empty;
    public bool ChoseRecommended => ChosenChoice?.IsRecommended ?? false;
    public string ResultLabel => ChoseRecommended ? "Recommended action" : "Not the best first move";

    /// <summary>Another scenario starts with no choice made.</summary>
    partial void OnSelectedScenarioChanged(Scenario? value) => ChosenChoice = null;

    /// <summary>The first choice made stands until Try again, like an answered quiz question.</summary>
    [RelayCommand]
    private void Choose(ScenarioChoice? choice)
    {
        if (choice is not null && !HasChosen) ChosenChoice = choice;
    }

    [RelayCommand]
    private void TryAgain() => ChosenChoice = null;
}
