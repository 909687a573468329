/*
 * Turns quiz question and option models into bindable view state. Each question builds one option
 * view model per model option, and its Answer command records whether the pick was correct, marks
 * that option as chosen and reveals every option. Option view models re-announce their derived
 * display flags whenever Revealed or IsChosen changes.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Data;

namespace SARTraining.App.ViewModels;

// A single option's UI state. Revealed flips after the learner answers, at which
// point correct options show as correct and the one the learner picked shows as wrong if it is.
public partial class QuizOptionViewModel : ObservableObject
{
    public QuizOptionViewModel(QuizOption model)
    {
        Text = model.Text;
        IsCorrect = model.IsCorrect;
    }

    public string Text { get; }
    public bool IsCorrect { get; }

    [ObservableProperty]
    private bool _revealed;

    [ObservableProperty]
    private bool _isChosen;

    /// <summary>
    /// Computed with no backing field, so the change hooks below must raise their notifications by
    /// hand.
    /// </summary>
    public bool ShowAsCorrect => Revealed && IsCorrect;
    public bool ShowAsWrong => Revealed && IsChosen && !IsCorrect;

    partial void OnRevealedChanged(bool value)
    {
        OnPropertyChanged(nameof(ShowAsCorrect));
        OnPropertyChanged(nameof(ShowAsWrong));
    }

    partial void OnIsChosenChanged(bool value)
    {
        OnPropertyChanged(nameof(ShowAsCorrect));
        OnPropertyChanged(nameof(ShowAsWrong));
    }
}

public partial class QuizQuestionViewModel : ObservableObject
{
    public QuizQuestionViewModel(QuizQuestion model, int number)
    {
        Number = number;
        Prompt = model.Prompt;
        Explanation = model.Explanation;
        Options = new ObservableCollection<QuizOptionViewModel>(model.Options.Select(o => new QuizOptionViewModel(o)));
    }

    public int Number { get; }
    public string Prompt { get; }
    public string Explanation { get; }
    public ObservableCollection<QuizOptionViewModel> Options { get; }

    [ObservableProperty]
    private bool _isAnswered;

    [ObservableProperty]
    private bool _wasCorrect;

    [RelayCommand]
    private void Answer(QuizOptionViewModel? option)
    {
        // A null option or a repeat answer does nothing, so the first pick stands.
        if (option == null || IsAnswered) return;

        WasCorrect = option.IsCorrect;
        foreach (var o in Options)
        {
            // Matched by reference: picking the second of three options marks only that one
            // chosen.
            o.IsChosen = o == option;
            o.Revealed = true;
        }
        IsAnswered = true;
    }
}
