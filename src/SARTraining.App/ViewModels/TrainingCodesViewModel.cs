using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// The training-code list behind every code picker: add a code, edit the selected one in the
/// fields, save it, or retire it (it then leaves the pickers but stays on old sessions).
/// </summary>
public partial class TrainingCodesViewModel : ObservableObject
{
    private readonly ITrainingService _training;
    private readonly INavigationService _nav;

    public TrainingCodesViewModel(ITrainingService training, INavigationService nav)
    {
        _training = training;
        _nav = nav;
        Reload(null);
    }

    /// <summary>The catalogue: active codes, plus retired ones while ShowRetired is on.</summary>
    public ObservableCollection<TrainingCode> Codes { get; } = new();

    /// <summary>Code strings in use (catalogue and sessions), as suggestions for the Code field.</summary>
    public ObservableCollection<string> KnownCodes { get; } = new();

    [ObservableProperty] private bool _showRetired;
    [ObservableProperty] private TrainingCode? _selectedCode;
    [ObservableProperty] private string _code = string.Empty;
    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private string _category = string.Empty;
    [ObservableProperty] private bool _isRetired;

    partial void OnShowRetiredChanged(bool value) => Reload(SelectedCode?.Id);

    partial void OnSelectedCodeChanged(TrainingCode? value)
    {
        Code = value?.Code ?? string.Empty;
        Name = value?.Name ?? string.Empty;
        Category = value?.Category ?? string.Empty;
        IsRetired = value?.IsRetired ?? false;
    }

    private void Reload(Guid? select)
    {
        Codes.Clear();
        foreach (var c in _training.GetCodes(ShowRetired))
            Codes.Add(c);
        KnownCodes.Clear();
        foreach (var c in _training.KnownCodes())
            KnownCodes.Add(c);
        SelectedCode = Codes.FirstOrDefault(c => c.Id == select);
    }

    /// <summary>A blank code joins the list selected; it is stored only when saved.</summary>
    [RelayCommand]
    private void AddCode()
    {
        var code = new TrainingCode();
        Codes.Add(code);
        SelectedCode = code;
    }

    [RelayCommand]
    private void SaveCode()
    {
        if (SelectedCode is not { } target)
            return;
        target.Code = Code.Trim();
        target.Name = Name.Trim();
        target.Category = Category.Trim();
        target.IsRetired = IsRetired;
        _training.SaveCode(target);
        Reload(target.Id);
    }

    [RelayCommand]
    private void RetireCode()
    {
        IsRetired = true;
        SaveCode();
    }

    [RelayCommand]
    private void Back() => _nav.OpenTraining();
}
