using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>One catalog section offered by the builder, ticked to include it.</summary>
public partial class ReportSectionChoice(ReportSectionKind kind, string displayName) : ObservableObject
{
    public ReportSectionKind Kind { get; } = kind;
    public string DisplayName { get; } = displayName;

    [ObservableProperty] private bool _isSelected;
}

/// <summary>
/// The over-time report: pick sections from the catalog, a period and a grouping, build it,
/// keep the choice as a template, and export the result to PDF or Excel.
/// </summary>
public partial class ReportBuilderViewModel : ObservableObject
{
    private readonly IReportBuilderService _builder;
    private readonly IReportExporter _exporter;

    /// <summary>Every catalog section, in catalog order.</summary>
    public ObservableCollection<ReportSectionChoice> Sections { get; }
    public ObservableCollection<ReportTemplate> Templates { get; } = [];
    public IReadOnlyList<ReportGrouping> Groupings { get; } = Enum.GetValues<ReportGrouping>();

    [ObservableProperty] private DateTime _from;
    [ObservableProperty] private DateTime _to;
    [ObservableProperty] private ReportGrouping _grouping;
    [ObservableProperty] private string _templateName = string.Empty;

    /// <summary>Choosing a template ticks its sections and takes its grouping and name.</summary>
    [ObservableProperty] private ReportTemplate? _selectedTemplate;

    /// <summary>The last report built; null until Build or an export runs.</summary>
    [ObservableProperty] private BuiltReport? _report;

    public ReportBuilderViewModel(IReportBuilderService builder, IReportExporter exporter)
    {
        _builder = builder;
        _exporter = exporter;
        Sections = new(builder.Catalog.Select(c => new ReportSectionChoice(c.Kind, c.DisplayName)));
        // The request's own defaults: the current calendar year.
        var defaults = new ReportRequest();
        _from = defaults.From;
        _to = defaults.To;
        ReloadTemplates();
    }

    private void ReloadTemplates()
    {
        Templates.Clear();
        foreach (var t in _builder.GetTemplates()) Templates.Add(t);
    }

    partial void OnSelectedTemplateChanged(ReportTemplate? value)
    {
        if (value is null) return;
        foreach (var s in Sections) s.IsSelected = value.Sections.Contains(s.Kind);
        Grouping = value.Grouping;
        TemplateName = value.Name;
    }

    private List<ReportSectionKind> Chosen() => Sections.Where(s => s.IsSelected).Select(s => s.Kind).ToList();

    [RelayCommand]
    private void Build() => Report = _builder.Build(new ReportRequest
    {
        From = From, To = To, Grouping = Grouping, Sections = Chosen(),
    });

    [RelayCommand]
    private void SaveTemplate()
    {
        var name = TemplateName.Trim();
        if (name.Length == 0) return;
        // Saving under the name of one of the user's own templates updates it; presets are never
        // overwritten, so their name gives a new template.
        var same = Templates.FirstOrDefault(t => !t.IsPreset && t.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        var template = new ReportTemplate { Name = name, Sections = Chosen(), Grouping = Grouping };
        if (same is not null) template.Id = same.Id;
        _builder.SaveTemplate(template);
        ReloadTemplates();
        SelectedTemplate = Templates.FirstOrDefault(t => t.Id == template.Id);
    }

    [RelayCommand]
    private void DeleteTemplate(ReportTemplate? template)
    {
        // The service keeps presets whatever is asked.
        if (template is null) return;
        _builder.DeleteTemplate(template.Id);
        ReloadTemplates();
    }

    [RelayCommand]
    private void ExportPdf() => Export("PDF document (*.pdf)|*.pdf", "pdf", _exporter.ExportPdf);

    [RelayCommand]
    private void ExportExcel() => Export("Excel workbook (*.xlsx)|*.xlsx", "xlsx", _exporter.ExportExcel);

    private void Export(string filter, string ext, Action<BuiltReport, string> write)
    {
        // Exports what is ticked now, not an older preview.
        Build();
        var report = Report!;
        ExportFile.SaveAndOpen(filter, $"Report_{From:yyyyMMdd}-{To:yyyyMMdd}.{ext}", path => write(report, path));
    }
}
