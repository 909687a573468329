using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>Editor-side wrapper around a <see cref="QuizQuestion"/>: its options, which one is correct, adding and removing them.</summary>
public partial class QuestionEditorViewModel : ObservableObject
{
    private readonly IAuthoringService _authoring;

    public QuestionEditorViewModel(IAuthoringService authoring, QuizQuestion model)
    {
        _authoring = authoring;
        Model = model;
        ReloadOptions();
    }

    public QuizQuestion Model { get; }
    public ObservableCollection<OptionEditorViewModel> Options { get; } = new();

    /// <summary>Rebuilt from the model after the service changes the option list.</summary>
    private void ReloadOptions()
    {
        Options.Clear();
        foreach (var o in Model.Options) Options.Add(new OptionEditorViewModel(this, o));
    }

    [RelayCommand]
    private void AddOption()
    {
        _authoring.AddOption(Model);
        ReloadOptions();
    }

    public void SetCorrect(OptionEditorViewModel option)
    {
        _authoring.SetCorrectOption(Model, option.Model);
        foreach (var o in Options) o.NotifyCorrectChanged();
    }

    /// <summary>The service keeps at least two options and re-marks a correct one, so the list is re-read.</summary>
    public void RemoveOption(OptionEditorViewModel option)
    {
        _authoring.RemoveOption(Model, option.Model);
        ReloadOptions();
    }
}
