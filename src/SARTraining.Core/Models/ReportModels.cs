namespace SARTraining.Core.Models;

// The report model: a ReportTemplate is what the user builds (a named set of sections);
// the Report* types are what a report resolves into — just the values to print, with
// no export logic attached.

/// <summary>
/// One headline figure — a label and its already-formatted value.
/// </summary>
public record ReportKpi(string Label, string Value);

/// <summary>A small titled table inside a section.</summary>
public class ReportTable
{
    public string Title { get; init; } = string.Empty;
    public List<string> Columns { get; init; } = new();
    /// <summary>
    /// Each row is a bare string array; nothing ties its length to Columns, so renderers should not
    /// assume they match.
    /// </summary>
    public List<string[]> Rows { get; init; } = new();
}

/// <summary>One bar of a bar chart: label and numeric value.</summary>
public record ReportPoint(string Label, double Value);

/// <summary>A bar chart embedded in a report section.</summary>
public class ReportChart
{
    public string Title { get; init; } = string.Empty;

    /// <summary>The value name shown with the numbers ("Hours", "Incidents").</summary>
    public string ValueLabel { get; init; } = "Value";

    /// <summary>Number format for the labels.</summary>
    public string Format { get; init; } = "0.#";

    public List<ReportPoint> Points { get; init; } = new();
}

/// <summary>
/// One section of a <see cref="BuiltReport"/>, identified by its
/// <see cref="ReportSectionKind"/>.
/// </summary>
public class ReportSection
{
    public ReportSectionKind Kind { get; init; }

    public string Title { get; init; } = string.Empty;

    /// <summary>Headline figures.</summary>
    public List<ReportKpi> Kpis { get; init; } = new();

    /// <summary>Tables, in order within the section.</summary>
    public List<ReportTable> Tables { get; init; } = new();

    /// <summary>Present for chart sections; null otherwise.</summary>
    public ReportChart? Chart { get; init; }
}

/// <summary>What a report asks for: a period, which sections, and the grouping applied to per-member sections.</summary>
public class ReportRequest
{
    /// <summary>
    /// Defaults are computed when the request is created, so a request built in one year covers
    /// that whole calendar year.
    /// </summary>
    public DateTime From { get; set; } = new(DateTime.Today.Year, 1, 1);
    /// <summary>
    /// To is midnight at the start of Dec 31, so a filter using To as an inclusive instant would
    /// miss entries later that day.
    /// </summary>
    public DateTime To { get; set; } = new(DateTime.Today.Year, 12, 31);
    public List<ReportSectionKind> Sections { get; set; } = new();
    public ReportGrouping Grouping { get; set; }
}

public class BuiltReport
{
    public DateTime From { get; init; }
    public DateTime To { get; init; }
    /// <summary>
    /// Formatted with the current culture; the en dash separates the two dates.
    /// </summary>
    public string PeriodLabel => $"{From:MMM d, yyyy} – {To:MMM d, yyyy}";
    /// <summary>
    /// Local time, set when the object is created, not when the report data was gathered.
    /// </summary>
    public DateTime GeneratedOn { get; init; } = DateTime.Now;
    public ReportGrouping Grouping { get; init; }
    public List<ReportSection> Sections { get; init; } = new();
    /// <summary>
    /// Defaults to an empty profile, so DisplayName still gives "Your organization" when none is
    /// supplied.
    /// </summary>
    public OrganizationProfile Org { get; init; } = new();
}

/// <summary>
/// A saved report layout — a name plus the sections it includes.
/// </summary>
public class ReportTemplate
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = string.Empty;

    /// <summary>Which sections the report includes, in display order.</summary>
    public List<ReportSectionKind> Sections { get; set; } = new();

    /// <summary>The grouping applied to grouped sections.</summary>
    public ReportGrouping Grouping { get; set; }

    /// <summary>True for the built-in templates.</summary>
    public bool IsPreset { get; set; }
}
