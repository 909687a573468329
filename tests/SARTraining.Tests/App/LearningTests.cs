/*
 * Drives the learning and certification pages through their view models against the demo seed.
 * Covered are the lesson player and course progress, certifications and certificate export,
 * template editing, scenarios, resources, achievements, the instructor report and the lesson
 * editor. Navigation goes through a NavRecorder that records the last request and holds the item a
 * page should open, so a test sets that item before creating the view model. Where a result must
 * reach the store, a second provider is built over the same workspace and reads it back.
 */
using System.Runtime.CompilerServices;
using Microsoft.Extensions.DependencyInjection;
using SARTraining.App.ViewModels;
using SARTraining.Core.Services;
using UglyToad.PdfPig;

namespace SARTraining.Tests.App;

/// <summary>
/// The learning and instructor pages' jobs through their view models, on the real services with
/// MockDataStore over a temporary SQLite file.
/// </summary>
public class LearningTests : IDisposable
{
    private readonly TestWorkspace _ws = new();
    /// <summary>
    /// One recorder serves every provider a test builds, so its last entry and pending item carry
    /// across them.
    /// </summary>
    private readonly NavRecorder _nav = new();
    /// <summary>
    /// Providers are disposed by each test's using blocks, so only the workspace is left to dispose
    /// here.
    /// </summary>
    public void Dispose() => _ws.Dispose();

    /// <summary>A view model that takes the shell, which only has its header set (see BRIEF).</summary>
    private static T WithShell<T>(IServiceProvider sp) => ActivatorUtilities.CreateInstance<T>(sp,
        (MainWindowViewModel)RuntimeHelpers.GetUninitializedObject(typeof(MainWindowViewModel)));

    /// <summary>
    /// Single throws if the seed holds no course with that title, or more than one.
    /// </summary>
    private static Course CourseTitled(IServiceProvider sp, string title) =>
        sp.GetRequiredService<ICourseService>().GetAllCourses().Single(c => c.Title == title);

    /// <summary>Steps through the lesson, answering every quiz question with its first option.</summary>
    private static void FinishLesson(LessonPlayerViewModel player)
    {
        // The loop ends once ShowCompletion is set. The 50-step guard stops a player that never
        // completes, so the assertion fails instead of the loop running forever. First options are
        // picked whether or not they are correct.
        for (var guard = 0; !player.ShowCompletion && guard < 50; guard++)
        {
            if (player.CurrentSection is QuizSectionViewModel quiz)
                foreach (var q in quiz.Questions) q.AnswerCommand.Execute(q.Options[0]);
            player.NextCommand.Execute(null);
        }
        Assert.True(player.ShowCompletion);
    }

    [Fact]
    public void Lesson_completed_in_the_player_moves_the_course_progress_and_marks_its_row()
    {
        // Declared outside the first provider so the second can look up the same lesson.
        Guid lessonId;
        using (var sp = _ws.AppServices(_nav))
        {
            // The seed leaves one lesson of this course to do; it is the current one.
            var course = CourseTitled(sp, "Wilderness Search Fundamentals");
            // The course is set on the recorder before the detail view model is created.
            _nav.OpenCourse(course);
            var detail = WithShell<CourseDetailViewModel>(sp);
            var current = Assert.Single(detail.Lessons, r => r.IsCurrent);
            Assert.False(current.IsCompleted);
            Assert.True(detail.ProgressPercent < 100);
            lessonId = current.Lesson.Id;

            // The primary action opens the current lesson, recorded with the lesson's title.
            detail.PrimaryActionCommand.Execute(null);
            Assert.Equal($"OpenLesson:{current.Lesson.Title}", _nav.Last);
            var player = WithShell<LessonPlayerViewModel>(sp);
            FinishLesson(player);

            // The last lesson completes the course, which earns the certification it grants.
            Assert.True(player.HasCertificate);
            Assert.Equal(course.GrantsCertification, player.CertificateName);
            player.ViewCertificateCommand.Execute(null);
            Assert.Equal($"OpenCertificate:{player.EarnedCertificate!.CertificateId}", _nav.Last);
        }

        // A new provider over the same file, so progress and completion are read from what was
        // stored, not from the first provider's objects.
        using (var sp = _ws.AppServices(_nav))
        {
            _nav.OpenCourse(CourseTitled(sp, "Wilderness Search Fundamentals"));
            var detail = WithShell<CourseDetailViewModel>(sp);
            Assert.Equal(100, detail.ProgressPercent);
            Assert.True(detail.Lessons.Single(r => r.Lesson.Id == lessonId).IsCompleted);
            Assert.All(detail.Lessons, r => Assert.Equal("Completed", r.StatusLabel));
            // The granted certification also reaches the certifications page.
            Assert.Contains(sp.Vm<CertificationsViewModel>().Certifications, c => c.Name == "Wilderness Searcher I");
        }
    }

    /// <summary>The text of a one-page PDF, words joined by spaces.</summary>
    private static string PdfText(string path)
    {
        using var pdf = PdfDocument.Open(path);
        return string.Join(" ", Assert.Single(pdf.GetPages()).GetWords().Select(w => w.Text));
    }

    [Fact]
    public void Certification_opens_its_certificate_and_the_pdf_exports()
    {
        using var sp = _ws.AppServices(_nav);
        var user = sp.GetRequiredService<IUserService>().GetCurrentUser();
        var list = sp.Vm<CertificationsViewModel>();
        // The seed holds two active certifications, one expiring within 30 days and one expired.
        Assert.Equal((2, 1, 1), (list.ActiveCount, list.ExpiringCount, list.ExpiredCount));

        // ICS-200 is one of the seeded certifications.
        var ics = list.Certifications.Single(c => c.Name == "ICS-200");
        list.OpenCertificateCommand.Execute(ics);
        Assert.Equal($"OpenCertificate:{ics.CertificateId}", _nav.Last);

        // The course that grants the certification gives the title and hours.
        var vm = sp.Vm<CertificateViewModel>();
        var course = CourseTitled(sp, "Incident Command System");
        // Hours come from the course's estimated minutes divided by 60, so 90 minutes would give
        // 1.5 hours.
        Assert.Equal((user.FullName, course.Title, course.EstimatedMinutes / 60.0, ics.CertificateId),
            (vm.Preview.Info.RecipientName, vm.Preview.Info.CourseTitle, vm.Preview.Info.Hours, vm.Preview.Info.CertificateNumber));
        // The QR image is a PNG, checked by its first four signature bytes.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, vm.Preview.QrPng[..4]);

        var pdf = _ws.PathFor("certificate.pdf");
        // ExportTo picks PDF from the extension, and PdfText also requires the file to be a single
        // page.
        vm.ExportTo(pdf);
        var text = PdfText(pdf);
        foreach (var expected in new[] { user.FullName, course.Title, ics.CertificateId, vm.Preview.Template.Title })
            Assert.Contains(expected, text);

        // Back returns to the certifications list.
        vm.BackCommand.Execute(null);
        Assert.Equal("OpenCertifications", _nav.Last);
    }

    [Fact]
    public void Duplicated_template_set_active_is_the_one_a_certificate_uses()
    {
        Guid copyId;
        using (var sp = _ws.AppServices(_nav))
        {
            var vm = sp.Vm<CertificateTemplatesViewModel>();
            // The seed's template starts selected and active.
            var original = vm.SelectedTemplate!;
            Assert.True(vm.IsSelectedActive);

            vm.DuplicateCommand.Execute(null);
            var copy = vm.SelectedTemplate!;
            // The count of 2 shows the seed holds one template. The copy is selected, named after
            // the original with " (copy)", and not yet active.
            Assert.Equal((2, original.Name + " (copy)"), (vm.Templates.Count, copy.Name));
            Assert.False(vm.IsSelectedActive);
            copy.Title = "Certificate of Merit";
            vm.SaveCommand.Execute(null);
            // After Save the preview uses the edited title.
            Assert.Equal("Certificate of Merit", vm.Preview!.Template.Title);
            vm.SetActiveCommand.Execute(null);
            Assert.True(vm.IsSelectedActive);
            Assert.Equal(copy.Name, vm.ActiveName);
            copyId = copy.Id;
        }

        using (var sp = _ws.AppServices(_nav))
        {
            // In a second provider, any seeded certification picks up the active template, which
            // is now the copy.
            _nav.OpenCertificate(sp.Vm<CertificationsViewModel>().Certifications[0]);
            var cert = sp.Vm<CertificateViewModel>();
            Assert.Equal(copyId, cert.Preview.Template.Id);
            var pdf = _ws.PathFor("merit.pdf");
            cert.ExportTo(pdf);
            Assert.Contains("Certificate of Merit", PdfText(pdf));
        }
    }

    [Fact]
    public void Deleting_the_active_template_activates_the_first_and_the_last_one_stays()
    {
        using var sp = _ws.AppServices(_nav);
        var vm = sp.Vm<CertificateTemplatesViewModel>();
        var first = vm.SelectedTemplate!;
        // A new template is created, selected and made active, so the delete below removes the
        // active one.
        vm.CreateCommand.Execute(null);
        vm.SetActiveCommand.Execute(null);

        vm.DeleteCommand.Execute(null);
        // The first template is the one left, and it becomes both selected and active in its
        // place.
        Assert.Same(first, Assert.Single(vm.Templates));
        Assert.Same(first, vm.SelectedTemplate);
        Assert.True(vm.IsSelectedActive);

        // Deleting the last template is refused, so one always stays.
        vm.DeleteCommand.Execute(null);
        Assert.Single(vm.Templates);
    }

    [Fact]
    public void Scenario_choice_gives_its_feedback_and_stands_until_tried_again()
    {
        using var sp = _ws.AppServices(_nav);
        var vm = sp.Vm<ScenariosViewModel>();
        var scenario = vm.SelectedScenario!;
        // First takes any non-recommended choice, and Single requires exactly one recommended
        // choice.
        var wrong = scenario.Choices.First(c => !c.IsRecommended);
        var right = scenario.Choices.Single(c => c.IsRecommended);

        vm.ChooseCommand.Execute(wrong);
        Assert.Equal(wrong.Feedback, vm.Feedback);
        Assert.False(vm.ChoseRecommended);
        // A second choice made before Try again is ignored, so the first choice stands.
        vm.ChooseCommand.Execute(right);
        Assert.Same(wrong, vm.ChosenChoice);

        // Try again clears the choice so the next one counts.
        vm.TryAgainCommand.Execute(null);
        vm.ChooseCommand.Execute(right);
        Assert.True(vm.ChoseRecommended);
        Assert.Equal(right.Feedback, vm.Feedback);

        // Switching scenario clears the choice and its feedback.
        vm.SelectedScenario = vm.Scenarios.Last();
        Assert.False(vm.HasChosen);
        Assert.Equal(string.Empty, vm.Feedback);
    }

    [Fact]
    public void Resource_library_lists_every_resource()
    {
        using var sp = _ws.AppServices(_nav);
        var all = sp.GetRequiredService<IResourceService>().GetResources();
        // Titles must match in the order the service returns them.
        Assert.Equal(all.Select(r => r.Title), sp.Vm<ResourcesViewModel>().Resources.Select(r => r.Title));
    }

    [Fact]
    public void Achievements_list_the_users_with_their_level_xp_and_streak()
    {
        using var sp = _ws.AppServices(_nav);
        var user = sp.GetRequiredService<IUserService>().GetCurrentUser();
        // A first lesson completion adds XP, which the page then shows.
        var course = CourseTitled(sp, "K9 Search Fundamentals");
        // The lesson is completed through the service before the page is built, so the page is
        // created after the change.
        sp.GetRequiredService<ICourseService>().MarkLessonCompleted(user.Id, course.Id, course.Lessons[0].Id);

        var vm = sp.Vm<AchievementsViewModel>();
        Assert.Equal(user.ExperiencePoints, vm.ExperiencePoints);
        Assert.Equal(user.Level, vm.Level);
        Assert.Equal(user.StreakDays, vm.StreakDays);
        // Achievement titles are compared in order.
        Assert.Equal(sp.GetRequiredService<IAchievementService>().GetAchievements(user.Id).Select(a => a.Title),
            vm.Achievements.Select(a => a.Title));
    }

    [Fact]
    public void Instructor_report_exports_with_one_row_per_course()
    {
        using var sp = _ws.AppServices(_nav);
        var courses = sp.GetRequiredService<ICourseService>().GetAllCourses();
        var vm = sp.Vm<InstructorViewModel>();
        // The report has one row per course, in the order the service lists courses.
        Assert.Equal(courses.Select(c => c.Title), vm.Report.Courses.Select(c => c.Course));
        // The seed has Incident Command completed and one expiring certification.
        Assert.Equal(100, vm.Report.Courses.Single(c => c.Course == "Incident Command System").CompletionPercent);
        Assert.Equal(1, vm.Report.CertsExpiring);

        var csv = _ws.PathFor("report.csv");
        vm.ExportTo(csv);
        var lines = File.ReadAllLines(csv);
        // The course table starts after this header and ends at the first empty line.
        var header = Array.IndexOf(lines, "Course,Enrolled,Completion %,Average Score %");
        var rows = lines.Skip(header + 1).TakeWhile(l => l.Length > 0).ToList();
        Assert.Equal(courses.Count, rows.Count);
        // Incident Command shows 1 enrolled, 100 percent completed and an average score of 0.
        Assert.Contains("Incident Command System,1,100,0", rows);

        foreach (var name in new[] { "report.xlsx", "report.pdf" })
        {
            // The same ExportTo chooses the format from the extension. XLSX and PDF are only
            // checked for content, the PDF by its "%PDF" header.
            vm.ExportTo(_ws.PathFor(name));
            Assert.True(new FileInfo(_ws.PathFor(name)).Length > 0);
        }
        Assert.StartsWith("%PDF", File.ReadAllText(_ws.PathFor("report.pdf"))[..4]);
    }

    [Fact]
    public void Section_and_quiz_question_added_in_the_lesson_editor_survive_a_new_store()
    {
        Guid courseId, lessonId, sectionId;
        using (var sp = _ws.AppServices(_nav))
        {
            var course = CourseTitled(sp, "K9 Search Fundamentals");
            // Opens the editor on the course's second lesson.
            _nav.OpenLessonEditor(course, course.Lessons[1]);
            var vm = WithShell<LessonEditorViewModel>(sp);
            (courseId, lessonId) = (course.Id, vm.Lesson.Id);

            vm.NewSectionKind = SectionKind.Quiz;
            // The new quiz section is appended at the end, selected and shown as a quiz.
            vm.AddSectionCommand.Execute(null);
            Assert.Same(vm.Sections[^1], vm.SelectedSection);
            Assert.True(vm.IsQuizSection);
            sectionId = vm.SelectedSection!.Id;
            vm.SelectedSection.Title = "Scent cone check";
            // A new question starts with two options, and AddOption makes a third at index 2.
            vm.AddQuestionCommand.Execute(null);
            var question = Assert.Single(vm.Questions);
            question.Model.Prompt = "Where is scent strongest?";
            question.AddOptionCommand.Execute(null);
            question.Options[2].Model.Text = "At the source";
            // Marking the third option correct clears the flag on the other two.
            question.Options[2].MakeCorrectCommand.Execute(null);
            Assert.Equal(new[] { false, false, true }, question.Options.Select(o => o.IsCorrect));
            // Save writes the lesson, and Back returns to the course editor, recorded by title.
            vm.SaveCommand.Execute(null);

            vm.BackCommand.Execute(null);
            Assert.Equal($"OpenCourseEditor:{course.Title}", _nav.Last);
        }

        using (var sp = _ws.AppServices(_nav))
        {
            // A second provider reads the lesson back from the store, where the new section is the
            // last one.
            var lesson = sp.GetRequiredService<ICourseService>().GetCourse(courseId)!.Lessons.Single(l => l.Id == lessonId);
            var section = lesson.Sections[^1];
            Assert.Equal((sectionId, SectionKind.Quiz, "Scent cone check"), (section.Id, section.Kind, section.Title));
            var q = Assert.Single(section.Questions);
            Assert.Equal("Where is scent strongest?", q.Prompt);
            // CorrectOption resolves to the option marked correct.
            Assert.Equal("At the source", q.CorrectOption?.Text);
        }
    }

    [Fact]
    public void Question_editor_keeps_two_options_and_a_correct_one()
    {
        using var sp = _ws.AppServices(_nav);
        var course = CourseTitled(sp, "K9 Search Fundamentals");
        _nav.OpenLessonEditor(course, course.Lessons[0]);
        var vm = WithShell<LessonEditorViewModel>(sp);
        vm.NewSectionKind = SectionKind.KnowledgeCheck;
        vm.AddSectionCommand.Execute(null);
        vm.AddQuestionCommand.Execute(null);
        var question = vm.Questions[0];
        // Three options after this step, with the first one correct.
        question.AddOptionCommand.Execute(null);

        // Removing the correct option makes the first remaining one correct.
        question.Options[0].RemoveCommand.Execute(null);
        Assert.Equal(2, question.Options.Count);
        Assert.True(question.Options[0].IsCorrect);
        // Two options are the least a question keeps.
        question.Options[1].RemoveCommand.Execute(null);
        Assert.Equal(2, question.Options.Count);

        // Deleting the question removes it from both the editor's list and the section's model.
        vm.DeleteQuestionCommand.Execute(question);
        Assert.Empty(vm.Questions);
        Assert.Empty(vm.SelectedSection!.Questions);
    }
}
