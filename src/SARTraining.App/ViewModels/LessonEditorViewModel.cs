/*
 * Edits one lesson's sections, quiz questions and downloads, holding mirror collections of lists
 * that the lesson's model owns. The constructor resolves Course and Lesson from the pending
 * navigation state, sets the shell header, then selects the first section. Changing the selected
 * section refills Questions and Downloads from that section. Section edits go through the
 * authoring service, after which ReloadSections rebuilds the Sections mirror and restores a
 * selection. Save calls the service's Save, and Back returns to the course editor for the same
 * course.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// Edits one lesson: its fields, its sections in order, and the selected section's quiz
/// questions and downloads, all through <see cref="IAuthoringService"/>.
/// </summary>
public partial class LessonEditorViewModel : ObservableObject
{
    private readonly IAuthoringService _authoring;
    private readonly INavigationService _nav;

    public LessonEditorViewModel(INavigationService nav, IAuthoringService authoring, MainWindowViewModel shell)
    {
        _nav = nav;
        _authoring = authoring;
        // Same fallbacks as the course editor, so Course and Lesson are never null.
        Course = nav.PendingCourse ?? authoring.Courses.FirstOrDefault() ?? new Course();
        // Lesson falls back to the course's first lesson, and then to a fresh Lesson when the
        // course has none.
        Lesson = nav.PendingLesson ?? Course.Lessons.FirstOrDefault() ?? new Lesson();

        shell.CurrentSection = "Edit Lesson";
        shell.CurrentSectionSubtitle = $"{Course.Title} · {Lesson.Title}";

        // Selecting the first section fills Questions and Downloads through
        // OnSelectedSectionChanged. A lesson with no sections leaves the selection null and every
        // mirror collection empty.
        ReloadSections(Lesson.Sections.FirstOrDefault());
    }

    public Course Course { get; }
    public Lesson Lesson { get; }
    public SectionKind[] SectionKinds { get; } = Enum.GetValues<SectionKind>();
    public ResourceKind[] ResourceKinds { get; } = Enum.GetValues<ResourceKind>();
    public ObservableCollection<LessonSection> Sections { get; } = new();
    public ObservableCollection<QuestionEditorViewModel> Questions { get; } = new();
    public ObservableCollection<ResourceItem> Downloads { get; } = new();

    /// <summary>The kind the Add section button creates.</summary>
    [ObservableProperty]
    private SectionKind _newSectionKind = SectionKind.Reading;

    /// <summary>
    /// A new selection also raises change notices for the four derived properties named here, so
    /// the bound panels switch between the quiz and download views.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSection), nameof(IsQuizSection), nameof(IsDownloadSection), nameof(BulletsText))]
    private LessonSection? _selectedSection;

    [ObservableProperty]
    private string _saveStatus = string.Empty;

    public bool HasSection => SelectedSection is not null;
    public bool IsQuizSection => SelectedSection?.Kind is SectionKind.Quiz or SectionKind.KnowledgeCheck;
    public bool IsDownloadSection => SelectedSection?.Kind == SectionKind.DownloadResources;

    /// <summary>The selected section's bullets, one per line; blank lines are dropped.</summary>
    public string BulletsText
    {
        get => SelectedSection is null ? string.Empty : string.Join(Environment.NewLine, SelectedSection.Bullets);
        set
        {
            if (SelectedSection is null) return;
            // Typed text replaces the whole Bullets list. For example, "Check radio\r\n\r\n Sign
            // in " splits on '\n' into "Check radio\r", "\r" and " Sign in ". Trimming strips the
            // '\r' and spaces, and the empty entry is dropped, leaving two bullets.
            SelectedSection.Bullets = value.Split('\n').Select(b => b.Trim()).Where(b => b.Length > 0).ToList();
        }
    }

    /// <summary>
    /// Both lists are rebuilt rather than updated, so every selection gets new question wrappers.
    /// With a null selection both lists stay empty.
    /// </summary>
    partial void OnSelectedSectionChanged(LessonSection? value)
    {
        Questions.Clear();
        Downloads.Clear();
        if (value is null) return;
        foreach (var q in value.Questions) Questions.Add(new QuestionEditorViewModel(_authoring, q));
        foreach (var d in value.Downloads) Downloads.Add(d);
    }

    /// <summary>
    /// Sections have no order field: the lesson's list order is their order. Refilling the list
    /// clears a bound selection, so the section to select is set afterwards.
    /// </summary>
    private void ReloadSections(LessonSection? select)
    {
        Sections.Clear();
        foreach (var s in Lesson.Sections) Sections.Add(s);
        SelectedSection = select;
    }

    [RelayCommand]
    private void AddSection()
    {
        ReloadSections(_authoring.AddSection(Lesson, NewSectionKind));
    }

    [RelayCommand]
    private void DeleteSection(LessonSection? section)
    {
        if (section is null) return;
        // When the deleted section is the selected one, the selection moves to the lesson's first
        // remaining section; otherwise the current selection is kept.
        var keep = SelectedSection == section ? null : SelectedSection;
        _authoring.DeleteSection(Lesson, section);
        ReloadSections(keep ?? Lesson.Sections.FirstOrDefault());
    }

    [RelayCommand]
    private void MoveSectionUp(LessonSection? section) => MoveSection(section, -1);

    [RelayCommand]
    private void MoveSectionDown(LessonSection? section) => MoveSection(section, 1);

    private void MoveSection(LessonSection? section, int direction)
    {
        if (section is null) return;
        // The selection is captured before the move because ReloadSections clears the bound list,
        // which can clear the selection.
        var selected = SelectedSection;
        _authoring.MoveSection(Lesson, section, direction);
        ReloadSections(selected);
    }

    [RelayCommand]
    private void AddQuestion()
    {
        if (SelectedSection is null) return;
        // The question the service returns is wrapped and appended, without rebuilding the other
        // wrappers.
        Questions.Add(new QuestionEditorViewModel(_authoring, _authoring.AddQuestion(SelectedSection)));
    }

    [RelayCommand]
    private void DeleteQuestion(QuestionEditorViewModel? question)
    {
        if (SelectedSection is null || question is null) return;
        _authoring.DeleteQuestion(SelectedSection, question.Model);
        Questions.Remove(question);
    }

    [RelayCommand]
    private void AddDownload()
    {
        if (SelectedSection is null) return;
        Downloads.Add(_authoring.AddDownload(SelectedSection));
    }

    [RelayCommand]
    private void RemoveDownload(ResourceItem? item)
    {
        if (SelectedSection is null || item is null) return;
        _authoring.RemoveDownload(SelectedSection, item);
        Downloads.Remove(item);
    }

    [RelayCommand]
    private void Save()
    {
        _authoring.Save();
        // The status shows local time in the current culture's short time pattern.
        SaveStatus = $"Saved at {DateTime.Now:t}";
    }

    [RelayCommand]
    private void Back() => _nav.OpenCourseEditor(Course);
}
