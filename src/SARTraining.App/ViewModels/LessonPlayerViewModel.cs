/*
 * Drives a step-by-step lesson player. The constructor resolves the course and lesson from the
 * navigation service's pending values, wraps each lesson section in a SectionViewModel, records a
 * start or resume with the course service, and selects the first step. The navigation commands
 * move one current index through Sections via SetCurrent, which also re-raises every derived step
 * property. Next on the last step runs Complete, which records completion, looks up an earned
 * certificate, totals the graded quiz scores and shows the completion view. The remaining commands
 * hand off to the navigation service.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class LessonPlayerViewModel : ObservableObject
{
    private readonly INavigationService _nav;
    private readonly ICourseService _courses;
    private readonly ICertificationService _certifications;
    /// <summary>
    /// Read once from the current user at construction, and used for every progress and
    /// certification call in this view model.
    /// </summary>
    private readonly Guid _userId;
    private readonly Course _course;
    private readonly Lesson _lesson;

    [ObservableProperty]
    private int _currentIndex;

    [ObservableProperty]
    private SectionViewModel? _currentSection;

    [ObservableProperty]
    private bool _showCompletion;

    public LessonPlayerViewModel(
        INavigationService nav,
        ICourseService courses,
        ICertificationService certifications,
        IUserService users,
        MainWindowViewModel shell)
    {
        _nav = nav;
        _courses = courses;
        _certifications = certifications;
        _userId = users.GetCurrentUser().Id;
        // With no pending course a placeholder Course is used. The lesson falls back from the
        // pending lesson to the course's first lesson and then to a placeholder, so _lesson is
        // never null.
        _course = nav.PendingCourse ?? new Course { Title = "Course" };
        _lesson = nav.PendingLesson ?? _course.Lessons.FirstOrDefault() ?? new Lesson { Title = "Lesson" };

        CourseTitle = _course.Title;
        LessonTitle = _lesson.Title;
        LessonOrderLabel = $"Lesson {_lesson.Order}";

        // Points the shell header at this course and lesson; a lesson with Order 2 gives a
        // subtitle starting "Lesson 2 · ".
        shell.CurrentSection = _course.Title;
        shell.CurrentSectionSubtitle = $"Lesson {_lesson.Order} · {_lesson.Title}";

        Sections = new ObservableCollection<SectionViewModel>(_lesson.Sections.Select(SectionViewModel.Create));
        // Progress is recorded as started or resumed even when the lesson has no sections.
        _courses.StartOrResume(_userId, _course.Id, _lesson.Id);

        // With no sections, CurrentSection stays null, so CanAdvanceNow is true and IsLast is true
        // (0 >= -1). The first Next then goes straight to Complete.
        if (Sections.Count > 0)
        {
            foreach (var s in Sections)
            {
                // Each section is watched so that a change to CanAdvance can re-enable Next; the
                // handler ignores sections that are not current.
                s.PropertyChanged += OnSectionPropertyChanged;
            }

            SetCurrent(0);
        }
    }

    public string CourseTitle { get; }

    public string LessonTitle { get; }

    public string LessonOrderLabel { get; }

    public ObservableCollection<SectionViewModel> Sections { get; }

    public int StepNumber => CurrentIndex + 1;

    public int StepCount => Sections.Count;

    public string StepLabel => $"Step {StepNumber} of {StepCount}";

    /// <summary>
    /// Counts the current step as reached: step 2 of 3 gives 66.67, rounded to 67. With no sections
    /// it is 0.
    /// </summary>
    public int ProgressPercent => StepCount == 0 ? 0 : (int)Math.Round((double)StepNumber / StepCount * 100);

    public bool IsFirst => CurrentIndex <= 0;

    public bool IsLast => CurrentIndex >= Sections.Count - 1;

    public string NextLabel => IsLast ? "Finish lesson" : "Next";

    public bool CanAdvanceNow => CurrentSection?.CanAdvance ?? true;

    /// <summary>
    /// Out-of-range indexes are ignored and leave the current step unchanged.
    /// </summary>
    private void SetCurrent(int index)
    {
        if (index < 0 || index >= Sections.Count)
        {
            return;
        }
        // The old step is unmarked before the new one is marked, so a step does not keep its
        // current flag after being left.
        if (CurrentSection is not null)
        {
            CurrentSection.IsCurrent = false;
        }

        CurrentIndex = index;
        CurrentSection = Sections[index];
        CurrentSection.IsCurrent = true;

        // These step properties are computed from CurrentIndex and Sections, so they are raised by
        // hand here. Both commands are requeried because their CanExecute depends on the new index
        // and section.
        OnPropertyChanged(nameof(StepNumber));
        OnPropertyChanged(nameof(StepLabel));
        OnPropertyChanged(nameof(ProgressPercent));
        OnPropertyChanged(nameof(IsFirst));
        OnPropertyChanged(nameof(IsLast));
        OnPropertyChanged(nameof(NextLabel));
        OnPropertyChanged(nameof(CanAdvanceNow));
        NextCommand.NotifyCanExecuteChanged();
        PreviousCommand.NotifyCanExecuteChanged();
    }

    private void OnSectionPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // A quiz being answered can unlock advancement, which the Next button reflects.
        if (e.PropertyName == nameof(SectionViewModel.CanAdvance) && sender == CurrentSection)
        {
            OnPropertyChanged(nameof(CanAdvanceNow));
            NextCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// A null current section, as with an empty lesson, allows advancing.
    /// </summary>
    private bool CanGoNext() => CurrentSection?.CanAdvance ?? true;

    [RelayCommand(CanExecute = nameof(CanGoNext))]
    private void Next()
    {
        // The step being left is marked completed before moving on or finishing, and this includes
        // the last step.
        if (CurrentSection is not null)
        {
            CurrentSection.IsCompleted = true;
        }

        if (IsLast)
        {
            Complete();
            return;
        }

        SetCurrent(CurrentIndex + 1);
    }

    private bool CanGoPrevious() => CurrentIndex > 0;

    [RelayCommand(CanExecute = nameof(CanGoPrevious))]
    private void Previous() => SetCurrent(CurrentIndex - 1);

    [RelayCommand]
    private void GoToSection(SectionViewModel? section)
    {
        if (section is null)
        {
            return;
        }

        var idx = Sections.IndexOf(section);
        if (idx >= 0)
        {
            SetCurrent(idx);
        }
    }

    private void Complete()
    {
        // Completion is recorded first. The certificate is looked up only when the returned status
        // is Completed and the course names a certification, and it is the first of the user's
        // certifications with exactly that name.
        var result = _courses.MarkLessonCompleted(_userId, _course.Id, _lesson.Id);

        if (result.Status == ProgressStatus.Completed && _course.GrantsCertification is not null)
        {
            EarnedCertificate = _certifications.GetCertifications(_userId)
                .FirstOrDefault(c => c.Name == _course.GrantsCertification);
        }

        // These computed properties depend on values set in this method, so they are raised
        // explicitly.
        OnPropertyChanged(nameof(EarnedCertificate));
        OnPropertyChanged(nameof(HasCertificate));
        OnPropertyChanged(nameof(CertificateName));

        // Summarise the graded knowledge-checks for this lesson.
        var graded = Sections.OfType<QuizSectionViewModel>().Where(q => q.IsGraded).ToList();
        // Only graded quiz sections count. For example, graded quizzes of 3 and 5 questions with 2
        // and 4 correct give 6 of 8.
        QuizTotal = graded.Sum(q => q.Total);
        QuizCorrect = graded.Sum(q => q.CorrectCount);
        OnPropertyChanged(nameof(QuizTotal));
        OnPropertyChanged(nameof(QuizCorrect));
        OnPropertyChanged(nameof(ScorePercent));
        OnPropertyChanged(nameof(HasQuiz));
        OnPropertyChanged(nameof(NextLesson));
        OnPropertyChanged(nameof(HasNextLesson));

        // Set last, so the completion view appears after the certificate and score values are
        // already in place.
        ShowCompletion = true;
    }

    public int QuizTotal { get; private set; }

    public int QuizCorrect { get; private set; }

    public bool HasQuiz => QuizTotal > 0;

    /// <summary>
    /// With no graded questions the score is 100, and 6 correct of 8 gives 75.
    /// </summary>
    public int ScorePercent => QuizTotal == 0 ? 100 : (int)Math.Round((double)QuizCorrect / QuizTotal * 100);

    /// <summary>
    /// Recomputed on each read as the lesson with the lowest Order above the current one. With
    /// orders 1, 2 and 4 and current lesson 2, it returns order 4; after the highest order it is
    /// null.
    /// </summary>
    public Lesson? NextLesson =>
        _course.Lessons.OrderBy(l => l.Order).FirstOrDefault(l => l.Order > _lesson.Order);

    public bool HasNextLesson => NextLesson is not null;

    public Certification? EarnedCertificate { get; private set; }

    public bool HasCertificate => EarnedCertificate is not null;

    public string CertificateName => EarnedCertificate?.Name ?? string.Empty;

    [RelayCommand]
    private void ViewCertificate()
    {
        if (EarnedCertificate is not null)
        {
            _nav.OpenCertificate(EarnedCertificate);
        }
    }

    /// <summary>
    /// Exit and BackToCourse both return to the course page.
    /// </summary>
    [RelayCommand]
    private void Exit() => _nav.OpenCourse(_course);

    [RelayCommand]
    private void BackToCourse() => _nav.OpenCourse(_course);

    [RelayCommand]
    private void StartNextLesson()
    {
        var next = NextLesson;
        if (next is not null)
        {
            _nav.OpenLesson(_course, next);
        }
    }
}
