/*
 * Builds lesson objects for the course catalog with a fixed ten-section layout, and fills the
 * Knowledge Check and Quiz sections with questions chosen by lesson title. The title-only
 * CreateLesson derives an id and hands off to the id overload. That overload calls
 * BuildStandardSections, which calls KnowledgeCheckFor and QuizFor; both assemble their questions
 * through Q. CreateBlankQuestion and GetOrCreateQuizSection support authoring: one returns a
 * starter question, the other finds or appends a Quiz section on an existing lesson. Only
 * GetOrCreateQuizSection changes an object it is given; the other methods return newly built
 * objects.
 */
namespace SARTraining.Core.Content;

/// <summary>Builds a consistent, fully populated lesson skeleton with representative quiz content.</summary>
public static class ContentFactory
{
    /// <summary>
    /// The id is StableId.For applied to "lesson:" plus the title, so it depends on the title alone
    /// and not on order, summary or minutes.
    /// </summary>
    public static Lesson CreateLesson(int order, string title, string summary, int minutes) =>
        CreateLesson(StableId.For("lesson:" + title), order, title, summary, minutes);

    /// <summary>
    /// Lesson.EstimatedMinutes is set to minutes as given, while the section times are derived
    /// separately, so the two need not agree. For minutes = 30 the sections total 10 (video) + 7
    /// (reading) + 11 (the eight fixed sections) = 28.
    /// </summary>
    public static Lesson CreateLesson(Guid id, int order, string title, string summary, int minutes) => new()
    {
        Id = id,
        Order = order,
        Title = title,
        Summary = summary,
        EstimatedMinutes = minutes,
        Sections = BuildStandardSections(title, minutes)
    };

    /// <summary>
    /// Standard section layout for a lesson. The Knowledge Check and Quiz sections are filled with
    /// questions matched to the lesson title, or general questions when there is no specific set.
    /// </summary>
    public static List<LessonSection> BuildStandardSections(string lessonTitle, int minutes) =>
    [
        new()
        {
            // Sections come out in the order listed here, with Quiz just before Download
            // Resources. Video and Reading times use integer division with floors of 3 and 2;
            // minutes = 6 gives 6/3 = 2, raised to 3, and 6/4 = 1, raised to 2. A null title
            // throws at the first ToLowerInvariant call. The download dates are ten days before
            // the day the sections are built, not a stored date.
            Kind = SectionKind.Introduction, Title = "Introduction", EstimatedMinutes = 1,
            Content = $"This lesson covers {lessonTitle}. You'll see why it matters in the field, work through the core ideas with a short video and reading, check your understanding, and finish with a graded quiz that explains the reasoning behind every answer."
        },
        new()
        {
            Kind = SectionKind.LearningObjectives, Title = "Learning Objectives", EstimatedMinutes = 1,
            Content = "By the end of this lesson you will be able to:",
            Bullets =
            {
                $"Explain the key principles of {lessonTitle.ToLowerInvariant()}.",
                "Apply those principles to a realistic field situation.",
                "Recognize common mistakes and how to avoid them."
            }
        },
        new()
        {
            Kind = SectionKind.Video, Title = "Video Briefing", EstimatedMinutes = Math.Max(3, minutes / 3),
            Content = $"A narrated briefing on {lessonTitle} with field footage and on-screen diagrams. Closed captions and a downloadable transcript are available."
        },
        new()
        {
            Kind = SectionKind.Reading, Title = "Reading", EstimatedMinutes = Math.Max(2, minutes / 4),
            Content = "Reference reading that expands on the video:",
            Bullets =
            {
                "Definitions and terminology you'll use on every operation.",
                "Worked examples that connect the theory to practice.",
                "Field notes from experienced search managers."
            }
        },
        new()
        {
            Kind = SectionKind.InteractiveGraphic, Title = "Interactive Graphic", EstimatedMinutes = 2,
            Content = $"An interactive diagram would appear here to let you explore the concept hands-on (for example, dragging resources onto a map segment and seeing the effect on coverage)."
        },
        new()
        {
            Kind = SectionKind.KnowledgeCheck, Title = "Knowledge Check", EstimatedMinutes = 1,
            Content = "A quick check for understanding before moving on.",
            Questions = KnowledgeCheckFor(lessonTitle)
        },
        new()
        {
            Kind = SectionKind.ScenarioExercise, Title = "Scenario Exercise", EstimatedMinutes = 2,
            Content = $"Apply what you learned about {lessonTitle.ToLowerInvariant()} to a realistic field scenario. Full branching scenarios live under Scenario Training."
        },
        new()
        {
            Kind = SectionKind.Summary, Title = "Summary", EstimatedMinutes = 1,
            Content = "Key takeaways:",
            Bullets =
            {
                $"{lessonTitle} directly affects your probability of finding the subject.",
                "Sound reasoning beats guessing — justify every decision.",
                "Practice turns these principles into instinct."
            }
        },
        new()
        {
            Kind = SectionKind.Quiz, Title = "Quiz", EstimatedMinutes = 2,
            Content = "Answer each question. You'll get an explanation after every one.",
            Questions = QuizFor(lessonTitle)
        },
        new()
        {
            Kind = SectionKind.DownloadResources, Title = "Download Resources", EstimatedMinutes = 1,
            Content = "Take these with you into the field:",
            Downloads =
            {
                new ResourceItem { Title = $"{lessonTitle} — Quick Reference", FileType = "PDF", SizeLabel = "480 KB", Kind = ResourceKind.QuickReference, UpdatedOn = DateTime.Today.AddDays(-10), Glyph = "📄" },
                new ResourceItem { Title = $"{lessonTitle} — Worksheet", FileType = "PDF", SizeLabel = "220 KB", Kind = ResourceKind.Template, UpdatedOn = DateTime.Today.AddDays(-10), Glyph = "📝" }
            }
        }
    ];

    /// <summary>
    /// A brand-new, blank quiz question for the authoring editor: an editable default (one correct
    /// option with an explanation placeholder) to start from.
    /// </summary>
    public static QuizQuestion CreateBlankQuestion() => new()
    {
        Prompt = "New question",
        Explanation = "Explain why the correct answer is correct.",
        Options = { new QuizOption { Text = "Correct answer", IsCorrect = true }, new QuizOption { Text = "Another option" } }
    };

    /// <summary>The lesson's Quiz section, appending a fresh empty one when the lesson has none.</summary>
    public static LessonSection GetOrCreateQuizSection(Lesson lesson)
    {
        // If a lesson holds several Quiz sections, the first one in list order is returned and the
        // rest are left alone.
        var quiz = lesson.Sections.FirstOrDefault(s => s.Kind == SectionKind.Quiz);
        if (quiz is null)
        {
            // The header text and minutes match the Quiz section in BuildStandardSections, but
            // this section starts with no questions.
            quiz = new LessonSection
            {
                Kind = SectionKind.Quiz, Title = "Quiz", EstimatedMinutes = 2,
                Content = "Answer each question. You'll get an explanation after every one."
            };
            // The new section goes at the end of the list, so in a lesson built by
            // BuildStandardSections it would land after Download Resources. This mutates the
            // lesson that was passed in.
            lesson.Sections.Add(quiz);
        }
        // The returned object is the one now held in lesson.Sections, so questions the caller adds
        // to it become part of the lesson.
        return quiz;
    }

    /// <summary>
    /// The correct text becomes the only option with IsCorrect set, and the wrong options are added
    /// after it. An empty wrong array gives a question with one option; a null array throws in the
    /// foreach.
    /// </summary>
    private static QuizQuestion Q(string prompt, string correct, string[] wrong, string explanation)
    {
        var question = new QuizQuestion { Prompt = prompt, Explanation = explanation };
        question.Options.Add(new QuizOption { Text = correct, IsCorrect = true });
        foreach (var text in wrong)
            question.Options.Add(new QuizOption { Text = text });

        // Deterministic reordering so the correct answer is not always listed first.
        int seed = prompt.Length;
        // Each key falls in the range 0 to 6 and depends only on the option's text length and the
        // prompt length, so the same inputs always give the same order. OrderBy is stable, so
        // options with equal keys keep their insertion order. With a seed of 0, "Decreases" and
        // "Increases" (9 chars) both get key 6, "Stays the same" (14) gets 0, and "Becomes
        // irrelevant" (18) gets 5. That puts the correct "Decreases" third, ahead of "Increases",
        // and the correct answer can still come first.
        question.Options = question.Options.OrderBy(o => (o.Text.Length * 31 + seed) % 7).ToList();
        return question;
    }

    /// <summary>
    /// Returns a one-question list. The title-specific question is used for "Probability of
    /// Detection"; every other title gets a generic question built from the lowercased title.
    /// </summary>
    private static List<QuizQuestion> KnowledgeCheckFor(string lessonTitle)
    {
        // String == is an ordinal, case-sensitive comparison, so "probability of detection" or a
        // title with trailing spaces falls through to the generic question.
        if (lessonTitle == "Probability of Detection")
        {
            return
            [
                Q("As searcher spacing increases, probability of detection (POD) generally…",
                  "Decreases",
                  ["Increases", "Stays the same", "Becomes irrelevant"],
                  "Wider spacing means more ground each searcher must cover, so gaps grow and POD falls. Tighter spacing raises POD but costs more resources and time — it's always a trade-off.")
            ];
        }

        return
        [
            Q($"What is the main goal when applying {lessonTitle.ToLowerInvariant()}?",
              "To increase the probability of finding the subject safely and efficiently",
              ["To finish the operation as fast as possible regardless of coverage", "To use as many resources as are available", "To document the search for the record only"],
              "Every SAR technique ultimately serves one goal: maximizing the chance of finding the subject alive, while keeping searchers safe and using resources effectively.")
        ];
    }

    /// <summary>
    /// The switch matches titles exactly and case-sensitively, the same way KnowledgeCheckFor does.
    /// Probability of Detection gets three questions, Lost Person Behavior gets two, and any other
    /// title gets two generic ones.
    /// </summary>
    private static List<QuizQuestion> QuizFor(string lessonTitle)
    {
        switch (lessonTitle)
        {
            case "Probability of Detection":
                return
                [
                    Q("Two teams sweep the same segment, each with a POD of 50%. What is the cumulative POD?",
                      "75%",
                      ["50%", "100%", "25%"],
                      "PODs combine as cumulative probability, not by adding. Remaining probability after team one is 50%; team two detects 50% of that (25%), giving 50% + 25% = 75%. This is why repeated passes raise coverage but never reach a guaranteed 100%."),
                    Q("Sweep width is best described as…",
                      "The effective width over which an average object would be detected",
                      ["The exact distance between two searchers", "The total width of the search segment", "The width of the trail being searched"],
                      "Sweep width is an effective detection width for given conditions and object — it accounts for how detectability falls off with distance, not a hard cut-off like spacing."),
                    Q("If POD in a high-probability segment is low after the first pass, the best next step is usually to…",
                      "Re-search the segment or add resources to raise cumulative POD",
                      ["Move on and never return to that segment", "Declare the subject is not there", "Reduce the number of searchers"],
                      "A high-probability-of-area segment with low POD still likely contains the subject. Raising cumulative POD there — another pass or more resources — is often higher value than opening new area.")
                ];

            case "Lost Person Behavior":
                return
                [
                    Q("An Alzheimer's subject who starts walking will most often…",
                      "Travel in a fairly direct line until blocked by an obstacle",
                      ["Deliberately return to the starting point", "Circle the area in a predictable loop", "Seek out the nearest road and follow it"],
                      "Dementia subjects commonly travel until stopped by a barrier (fence, stream, dense brush) and may become trapped there. Covering probable travel routes and likely trap features is high priority."),
                    Q("Why are lost-person-behavior statistics useful to a search manager?",
                      "They help prioritize where to search first based on subject category",
                      ["They guarantee where the subject will be found", "They replace the need for a search plan", "They apply identically to every subject"],
                      "Statistics shift probability, not certainty. They help you allocate scarce resources to the highest-probability areas first, but every subject and situation is still unique.")
                ];

            // Only the first generic prompt uses the title; the second question is identical for
            // every lesson that falls here.
            default:
                return
                [
                    Q($"Which statement about {lessonTitle.ToLowerInvariant()} is most accurate?",
                      "Good decisions are justified by reasoning, not guesswork",
                      ["Speed always matters more than thoroughness", "More resources always means a better outcome", "The plan never needs to change once set"],
                      "Effective SAR work is defensible: you can explain why each choice raises the probability of success. Plans adapt as new information arrives."),
                    Q("What should you do when new information contradicts your current plan?",
                      "Re-evaluate and adjust the plan to fit the new information",
                      ["Ignore it to avoid confusion", "Finish the current plan first, then reconsider", "Escalate only at the end of the operation"],
                      "Search management is a continuous loop of plan → act → reassess. New clues or subject information should update your probabilities and tasking promptly.")
                ];
        }
    }
}
