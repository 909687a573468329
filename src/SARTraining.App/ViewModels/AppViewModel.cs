/*
 * View models for a search bar and for lesson sections. Typing in the search bar either jumps
 * straight to a record when the text parses as a deep link, or refills a result list with up to
 * eight hits; opening a hit goes through an internal static switch that maps a record kind to an
 * editor. Lesson sections are built by a factory on the abstract base, which picks a subclass by
 * section kind, and each subclass copies the model's content once in its constructor. Quiz
 * sections listen to each question's answered state to refresh their score and to decide whether
 * the learner may advance.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>Search bar — finds records and jumps to them.</summary>
public partial class SearchViewModel : ObservableObject
{
    private readonly ISearchService _search;
    private readonly INavigationService _nav;

    public SearchViewModel(ISearchService search, INavigationService nav)
    {
        _search = search;
        _nav = nav;
    }

    [ObservableProperty] private string _searchText = string.Empty;

    public ObservableCollection<SearchResult> Results { get; } = new();

    /// <summary>
    /// Surrounding whitespace is ignored, so "  a " has length 1 and gives false, though the search
    /// below still runs on the raw text.
    /// </summary>
    public bool HasQuery => SearchText.Trim().Length >= 2;
    /// <summary>
    /// An empty or one-character box gives false here rather than reporting no results.
    /// </summary>
    public bool HasNoResults => HasQuery && Results.Count == 0;

    partial void OnSearchTextChanged(string value)
    {
        // Deep links jump straight to a record.
        if (DeepLink.TryParse(value, out var type, out var id))
        {
            // On a deep link the previous results stay in the list and the computed flags are not
            // re-raised.
            NavigateTo(_nav, type, id);
            return;
        }

        Results.Clear();
        // Clearing first keeps only the current query's hits, and the request asks for at most
        // eight.
        foreach (var hit in _search.Search(value, 8))
            Results.Add(hit);
        // These flags depend on Results as well as SearchText, so they are raised after the list
        // is refilled so that Count reflects the new hits.
        OnPropertyChanged(nameof(HasQuery));
        OnPropertyChanged(nameof(HasNoResults));
    }

    [RelayCommand]
    private void OpenResult(SearchResult? result)
    {
        if (result is not null) NavigateTo(_nav, result.Type, result.Id);
    }

    /// <summary>
    /// Opens the editor for a record named by its lower-case kind; the calendar opens its events
    /// through this too.
    /// </summary>
    internal static void NavigateTo(INavigationService nav, string type, System.Guid id)
    {
        // Matching ignores case, and an unknown kind matches no case, so nothing opens and no
        // error is raised.
        switch (type.ToLowerInvariant())
        {
            case "member": nav.OpenMemberEditor(id); break;
            case "gear": nav.OpenGearEditor(id); break;
            case "incident": nav.OpenIncidentEditor(id); break;
            case "animal": nav.OpenAnimalEditor(id); break;
            case "training": nav.OpenTrainingSessionEditor(id); break;
            case "vehicle": nav.OpenVehicleEditor(id); break;
            case "radio": nav.OpenRadioEditor(id); break;
            case "drone": nav.OpenDroneEditor(id); break;
        }
    }
}

public abstract partial class SectionViewModel : ObservableObject
{
    protected SectionViewModel(LessonSection model)
    {
        Title = model.Title;
        Kind = model.Kind;
        Body = model.Content;
    }

    public string Title { get; }
    public SectionKind Kind { get; }
    public string Body { get; }

    /// <summary>
    /// Kinds without their own label show the enum name in upper case, so Summary becomes
    /// "SUMMARY".
    /// </summary>
    public string KindLabel => Kind switch
    {
        SectionKind.LearningObjectives => "OBJECTIVES",
        SectionKind.InteractiveGraphic => "INTERACTIVE",
        SectionKind.KnowledgeCheck => "KNOWLEDGE CHECK",
        SectionKind.ScenarioExercise => "SCENARIO",
        SectionKind.DownloadResources => "RESOURCES",
        _ => Kind.ToString().ToUpperInvariant(),
    };

    public string Glyph => Kind switch
    {
        SectionKind.Introduction => "📌",
        SectionKind.LearningObjectives => "🎯",
        SectionKind.Video => "🎬",
        SectionKind.Reading => "📖",
        SectionKind.InteractiveGraphic => "🖱",
        SectionKind.KnowledgeCheck => "❓",
        SectionKind.ScenarioExercise => "🧭",
        SectionKind.Summary => "📋",
        SectionKind.Quiz => "📝",
        SectionKind.DownloadResources => "📥",
        _ => "📄",
    };

    [ObservableProperty] private bool _isCurrent;
    [ObservableProperty] private bool _isCompleted;

    /// <summary>
    /// Plain sections always allow advancing; quiz sections override this.
    /// </summary>
    public virtual bool CanAdvance => true;

    /// <summary>
    /// Introduction, Reading, Summary, LearningObjectives and any other unlisted kind fall to the
    /// text section.
    /// </summary>
    public static SectionViewModel Create(LessonSection model) => model.Kind switch
    {
        SectionKind.Video => new MediaSectionViewModel(model),
        SectionKind.KnowledgeCheck or SectionKind.Quiz => new QuizSectionViewModel(model),
        SectionKind.DownloadResources => new ResourcesSectionViewModel(model),
        SectionKind.InteractiveGraphic or SectionKind.ScenarioExercise => new InfoSectionViewModel(model),
        _ => new TextSectionViewModel(model),
    };
}

public class TextSectionViewModel : SectionViewModel
{
    public TextSectionViewModel(LessonSection model) : base(model)
    {
        Bullets = new ObservableCollection<string>(model.Bullets);
    }

    public ObservableCollection<string> Bullets { get; }
    public bool HasBullets => Bullets.Count > 0;
}

public class MediaSectionViewModel : SectionViewModel
{
    public MediaSectionViewModel(LessonSection model) : base(model)
    {
        // The estimate is clamped to at least one, so 0 or a negative value shows "1 min", while
        // 12 shows "12 min".
        DurationLabel = $"{System.Math.Max(1, model.EstimatedMinutes)} min";
    }

    public string DurationLabel { get; }
}

public class InfoSectionViewModel : SectionViewModel
{
    public InfoSectionViewModel(LessonSection model) : base(model) { }
}

public class ResourcesSectionViewModel : SectionViewModel
{
    public ResourcesSectionViewModel(LessonSection model) : base(model)
    {
        Downloads = new ObservableCollection<ResourceItem>(model.Downloads);
    }

    public ObservableCollection<ResourceItem> Downloads { get; }
}

public class QuizSectionViewModel : SectionViewModel
{
    public QuizSectionViewModel(LessonSection model) : base(model)
    {
        // The lambda captures n, and the collection constructor enumerates Select once, so
        // questions are numbered 1, 2, 3 in model order.
        int n = 1;
        Questions = new ObservableCollection<QuizQuestionViewModel>(
            model.Questions.Select(q => new QuizQuestionViewModel(q, n++)));

        foreach (var q in Questions)
        {
            q.PropertyChanged += (_, e) =>
            {
                // Only IsAnswered changes refresh the score and gating properties; other question
                // changes are ignored.
                if (e.PropertyName != nameof(QuizQuestionViewModel.IsAnswered)) return;
                OnPropertyChanged(nameof(AllAnswered));
                OnPropertyChanged(nameof(CanAdvance));
                OnPropertyChanged(nameof(CorrectCount));
                OnPropertyChanged(nameof(ScoreLabel));
                OnPropertyChanged(nameof(ShowScore));
            };
        }
    }

    public ObservableCollection<QuizQuestionViewModel> Questions { get; }

    /// <summary>
    /// Knowledge checks must still be fully answered to advance, but only Quiz sections show a
    /// score.
    /// </summary>
    public bool IsGraded => Kind == SectionKind.Quiz;
    public int Total => Questions.Count;
    public int CorrectCount => Questions.Count(q => q.WasCorrect);
    public bool AllAnswered => Questions.All(q => q.IsAnswered);
    /// <summary>
    /// With four questions and three answered this is false; once all four are answered with three
    /// right, ScoreLabel reads "3 / 4 correct". Total &gt; 0 keeps an empty quiz from showing "0 /
    /// 0 correct".
    /// </summary>
    public bool ShowScore => IsGraded && AllAnswered && Total > 0;
    public string ScoreLabel => $"{CorrectCount} / {Total} correct";

    /// <summary>
    /// All returns true on an empty list, so a section with no questions can advance at once.
    /// </summary>
    public override bool CanAdvance => AllAnswered;
}
