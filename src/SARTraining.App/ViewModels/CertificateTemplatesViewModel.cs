using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// Certificate templates: create, duplicate, delete, choose the active one, edit and save, with
/// a preview of the selected template on the user's first certification.
/// </summary>
public partial class CertificateTemplatesViewModel : ObservableObject
{
    private readonly ICertificateTemplateService _templates;
    private readonly ICertificateService _certificates;
    private readonly ICourseService _courses;
    private readonly User _user;
    private readonly Certification _sample;

    public CertificateTemplatesViewModel(ICertificateTemplateService templates, ICertificateService certificates,
        ICertificationService certifications, ICourseService courses, IUserService users)
    {
        _templates = templates;
        _certificates = certificates;
        _courses = courses;
        _user = users.GetCurrentUser();
        _sample = certifications.GetCertifications(_user.Id).FirstOrDefault()
                  ?? new Certification { Name = "Sample Certification", CertificateId = "SAMPLE-0001" };
        Reload(templates.Active);
    }

    public ObservableCollection<CertificateTemplate> Templates { get; } = new();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSelection), nameof(IsSelectedActive))]
    private CertificateTemplate? _selectedTemplate;

    [ObservableProperty]
    private CertificatePreview? _preview;

    [ObservableProperty]
    private string _saveStatus = string.Empty;

    public bool HasSelection => SelectedTemplate is not null;
    public bool IsSelectedActive => SelectedTemplate is not null && SelectedTemplate.Id == _templates.Active?.Id;
    public string ActiveName => _templates.Active?.Name ?? string.Empty;

    partial void OnSelectedTemplateChanged(CertificateTemplate? value) => RefreshPreview();

    private void RefreshPreview() =>
        Preview = SelectedTemplate is null ? null : CertificatePreview.For(_certificates, _courses, _user, _sample, SelectedTemplate);

    /// <summary>Refilling the list clears a bound selection, so the template to select is set afterwards.</summary>
    private void Reload(CertificateTemplate? select)
    {
        Templates.Clear();
        foreach (var t in _templates.Templates) Templates.Add(t);
        SelectedTemplate = select;
        OnPropertyChanged(nameof(ActiveName));
        OnPropertyChanged(nameof(IsSelectedActive));
    }

    [RelayCommand]
    private void Create() => Reload(_templates.Create());

    [RelayCommand]
    private void Duplicate()
    {
        if (SelectedTemplate is not null) Reload(_templates.Duplicate(SelectedTemplate));
    }

    /// <summary>The service keeps the last template and moves the active mark off a deleted one.</summary>
    [RelayCommand]
    private void Delete()
    {
        if (SelectedTemplate is null) return;
        _templates.Delete(SelectedTemplate);
        Reload(_templates.Active);
    }

    [RelayCommand]
    private void SetActive()
    {
        if (SelectedTemplate is not null) _templates.SetActive(SelectedTemplate);
        Reload(SelectedTemplate);
    }

    /// <summary>Saves the edited fields and redraws the preview with them.</summary>
    [RelayCommand]
    private void Save()
    {
        _templates.Save();
        SaveStatus = $"Saved at {DateTime.Now:t}";
        RefreshPreview();
    }
}
