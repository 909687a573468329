/*
 * Wraps one QuizOption for the question editor; both commands pass this wrapper to the owning
 * QuestionEditorViewModel, which decides which option is correct and which options remain.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;

namespace SARTraining.App.ViewModels;

/// <summary>Editor-side wrapper around a <see cref="QuizOption"/> with Make-correct / Remove commands.</summary>
public partial class OptionEditorViewModel : ObservableObject
{
    private readonly QuestionEditorViewModel _parent;

    public OptionEditorViewModel(QuestionEditorViewModel parent, QuizOption model)
    {
        _parent = parent;
        Model = model;
    }

    public QuizOption Model { get; }
    /// <summary>
    /// Read straight from the model, so the view only refreshes it when the parent calls
    /// NotifyCorrectChanged.
    /// </summary>
    public bool IsCorrect => Model.IsCorrect;

    public void NotifyCorrectChanged() => OnPropertyChanged(nameof(IsCorrect));

    [RelayCommand]
    private void MakeCorrect()
    {
        _parent.SetCorrect(this);
    }

    [RelayCommand]
    private void Remove()
    {
        _parent.RemoveOption(this);
    }
}
