/*
 * Builds the sample data for a single user: six courses, enrollments, certifications,
 * achievements, scenarios, resources, recent activity and notifications, all kept in public lists
 * that callers read and change. The constructor seeds everything in memory first. Two optional
 * repositories can then override that data: a content repository replaces the course catalog, and
 * a progress repository replaces enrollments, restores user counters and adds saved
 * certifications. On a first run, when a repository holds nothing, the seeded data is written to
 * it instead. The public Save methods send later changes through the same repositories and do
 * nothing when none was supplied.
 */
using SARTraining.Core.Content;
using SARTraining.Core.Models;

namespace SARTraining.Core.Services.Mock;

public class MockDataStore
{
    /// <summary>
    /// These fields keep the built course instances, so the seed methods can reach specific lessons
    /// directly. They still point at the built objects even after LoadOrSeedCatalog replaces
    /// Courses with stored ones.
    /// </summary>
    private readonly Course _wildernessFundamentals;
    private readonly Course _incidentCommand;
    private readonly Course _probabilityTheory;
    private readonly Course _k9Fundamentals;
    private readonly Course _mapNav;
    private readonly Course _searchManager;

    /// <summary>
    /// Both repositories may be null. Every load or save step then becomes a no-op, and the store
    /// runs on seed data alone.
    /// </summary>
    private readonly IProgressRepository? _repo;
    private readonly IContentRepository? _content;

    /// <summary>
    /// The property is get-only, but the object is not fixed: LoadOrInitPersistentState overwrites
    /// its progress counters from saved state.
    /// </summary>
    public User CurrentUser { get; }

    public List<Course> Courses { get; } = [];
    public List<Enrollment> Enrollments { get; } = [];
    public List<Certification> Certifications { get; } = [];
    public List<Achievement> Achievements { get; } = [];
    public List<Scenario> Scenarios { get; } = [];
    public List<ResourceItem> Resources { get; } = [];
    public List<ActivityItem> RecentlyViewed { get; } = [];
    public List<NotificationItem> Notifications { get; } = [];

    /// <summary>
    /// The order matters. Courses must be built before the seeds that reference them, and seeding
    /// must finish before the repository steps, because on a first run those steps persist whatever
    /// the seeds produced.
    /// </summary>
    public MockDataStore(IProgressRepository? progressRepository = null, IContentRepository? contentRepository = null)
    {
        _repo = progressRepository;
        _content = contentRepository;
        // Stable, content-derived IDs so persisted progress survives the catalog
        // rebuilding on each launch.
        CurrentUser = new User
        {
            Id = StableId.For("user:primary"),
            FirstName = "Jordan",
            LastName = "Rivera",
            Email = "jordan.rivera@mail.example",
            PrimaryRole = LearnerRole.SearchManager,
            OrganizationName = "County Search & Rescue",
            IsAdministrator = true,
            ExperiencePoints = 5720,
            Level = 12,
            StreakDays = 6,
            WeeklyGoalMinutes = 150,
            WeeklyCompletedMinutes = 105
        };

        _wildernessFundamentals = BuildWildernessFundamentals();
        _incidentCommand = BuildIncidentCommand();
        _probabilityTheory = BuildProbabilityTheory();
        _k9Fundamentals = BuildK9Fundamentals();
        _mapNav = BuildMapNavigation();
        _searchManager = BuildSearchManager();

        Courses.AddRange([_wildernessFundamentals, _incidentCommand, _probabilityTheory,
                          _k9Fundamentals, _mapNav, _searchManager]);

        SeedEnrollments();
        SeedCertifications();
        SeedAchievements();
        SeedScenarios();
        SeedResources();
        SeedRecentlyViewed();
        SeedNotifications();

        // The catalog step runs before the progress step, but the two read and write independent
        // repositories.
        LoadOrSeedCatalog();
        LoadOrInitPersistentState();
    }

    /// <summary>
    /// Mirror the sample data to the content catalog on first run, and let
    /// it override the in-memory seed afterwards.
    /// </summary>
    private void LoadOrSeedCatalog()
    {
        // With no content repository, the in-memory seed stays the catalog.
        if (_content is null) return;

        var stored = _content.LoadCatalog();
        // A non-empty stored catalog replaces the seeded courses entirely. An empty or null result
        // counts as a first run, so the seed is saved instead.
        if (stored is { Count: > 0 })
        {
            Courses.Clear();
            Courses.AddRange(stored);
        }
        else
        {
            _content.SaveCatalog(Courses);
        }
    }

    /// <summary>
    /// Writes the current Courses list, including any edits callers made to it, back to the content
    /// repository.
    /// </summary>
    public void SaveCatalog() => _content?.SaveCatalog(Courses);

    private void LoadOrInitPersistentState()
    {
        if (_repo is null) return;

        // Saved enrollments replace the seeded ones as a whole; they are not merged. If nothing is
        // saved, each seeded enrollment is written once, so the next launch loads them from the
        // repository.
        var savedEnrollments = _repo.LoadEnrollments(CurrentUser.Id);
        if (savedEnrollments.Count > 0)
        {
            Enrollments.Clear();
            Enrollments.AddRange(savedEnrollments);
        }
        else
        {
            foreach (var e in Enrollments) _repo.SaveEnrollment(e);
        }

        // Only these four counters are restored. Other user fields, such as WeeklyGoalMinutes and
        // the profile details, always come from the seed. A missing state snapshots the seeded
        // values through SaveUserState.
        var state = _repo.LoadUserState(CurrentUser.Id);
        if (state is not null)
        {
            CurrentUser.ExperiencePoints = state.ExperiencePoints;
            CurrentUser.Level = state.Level;
            CurrentUser.StreakDays = state.StreakDays;
            CurrentUser.WeeklyCompletedMinutes = state.WeeklyCompletedMinutes;
        }
        else
        {
            SaveUserState();
        }

        // Certifications are merged by name, and the seeded entry wins. A saved "ICS-200", for
        // example, is skipped because the seed already has one with that name, while a saved
        // certification with a new name is appended.
        var earned = _repo.LoadCertifications(CurrentUser.Id);
        foreach (var c in earned)
        {
            if (Certifications.All(existing => existing.Name != c.Name))
                Certifications.Add(c);
        }
    }

    /// <summary>
    /// Certifications are stored under the current user's id; enrollments carry their own UserId
    /// and are passed through as they are.
    /// </summary>
    public void SaveCertification(Certification certification) =>
        _repo?.SaveCertification(CurrentUser.Id, certification);

    public void SaveEnrollment(Enrollment enrollment) => _repo?.SaveEnrollment(enrollment);

    /// <summary>
    /// Takes a snapshot of the same four counters that LoadOrInitPersistentState restores, so a
    /// round trip keeps them in step.
    /// </summary>
    public void SaveUserState() =>
        _repo?.SaveUserState(CurrentUser.Id, new UserProgressState(
            CurrentUser.ExperiencePoints, CurrentUser.Level,
            CurrentUser.StreakDays, CurrentUser.WeeklyCompletedMinutes));

    /// <summary>
    /// A short helper so the course builders below can list lessons compactly; lesson construction
    /// itself is done by ContentFactory.
    /// </summary>
    private static Lesson Lesson(int order, string title, string summary, int minutes) =>
        ContentFactory.CreateLesson(order, title, summary, minutes);

    /// <summary>
    /// Each course id comes from StableId.For with "course:" plus the title, so renaming a course
    /// changes its id. TargetRoles and Lessons use collection initializers without new, which call
    /// Add on the collections the Course object already holds.
    /// </summary>
    private static Course BuildWildernessFundamentals() => new()
    {
        Id = StableId.For("course:Wilderness Search Fundamentals"),
        Title = "Wilderness Search Fundamentals",
        Subtitle = "Core theory and field practice for ground search",
        Description = "Build the foundation every wilderness searcher needs: search theory, probability of detection, terrain reasoning, and safe, effective field technique.",
        Category = "Search Theory",
        Level = CourseLevel.Fundamentals,
        AccentColor = "#2D9CDB",
        Glyph = "🌲",
        TargetRoles = { LearnerRole.FieldSearcher, LearnerRole.SearchManager },
        GrantsCertification = "Wilderness Searcher I",
        Lessons =
        {
            Lesson(1, "Introduction to Wilderness Search", "How ground search operations are organized.", 22),
            Lesson(2, "Lost Person Behavior", "Statistical behavior patterns by subject category.", 28),
            Lesson(3, "Probability of Detection", "POD, sweep width, and coverage — the math of finding people.", 32),
            Lesson(4, "Search Patterns & Terrain", "Choosing patterns for the terrain and resources you have.", 26),
            Lesson(5, "Clue Awareness & Tracking", "Recognizing, protecting, and reporting clues.", 24),
            Lesson(6, "Safety & Self-Sufficiency", "Staying effective and safe over a long operational period.", 20)
        }
    };

    private static Course BuildIncidentCommand() => new()
    {
        Id = StableId.For("course:Incident Command System"),
        Title = "Incident Command System",
        Subtitle = "ICS structure and roles for SAR operations",
        Description = "Understand the Incident Command System and how SAR fits within it — command structure, span of control, and coordinating multi-team responses.",
        Category = "Command",
        Level = CourseLevel.Intermediate,
        AccentColor = "#8E5FD9",
        Glyph = "🚨",
        TargetRoles = { LearnerRole.IncidentCommander, LearnerRole.SearchManager },
        GrantsCertification = "ICS-200",
        Lessons =
        {
            Lesson(1, "ICS Foundations", "Why ICS exists and its guiding principles.", 20),
            Lesson(2, "Command & General Staff", "Roles, responsibilities, and reporting lines.", 24),
            Lesson(3, "Span of Control", "Keeping the organization manageable as it scales.", 18),
            Lesson(4, "The Planning Cycle", "The operational-period planning P.", 26)
        }
    };

    /// <summary>
    /// This course and the K9 and map courses set no GrantsCertification.
    /// </summary>
    private static Course BuildProbabilityTheory() => new()
    {
        Id = StableId.For("course:Search Probability & Statistics"),
        Title = "Search Probability & Statistics",
        Subtitle = "Advanced coverage, POA, and consensus methods",
        Description = "Go deeper into the numbers behind search management: probability of area, Bayesian updates as the search progresses, and resource allocation.",
        Category = "Search Theory",
        Level = CourseLevel.Advanced,
        AccentColor = "#209E7E",
        Glyph = "📈",
        TargetRoles = { LearnerRole.SearchManager, LearnerRole.IncidentCommander },
        Lessons =
        {
            Lesson(1, "Probability of Area", "Dividing the map and assigning POA.", 28),
            Lesson(2, "Bayesian Reallocation", "Updating POA after unsuccessful segments.", 30),
            Lesson(3, "Resource Effectiveness", "Matching resources to terrain and POD goals.", 24)
        }
    };

    private static Course BuildK9Fundamentals() => new()
    {
        Id = StableId.For("course:K9 Search Fundamentals"),
        Title = "K9 Search Fundamentals",
        Subtitle = "Working effectively with search dog teams",
        Description = "How air-scent and trailing dogs work, how weather and terrain affect scent, and how to integrate K9 resources into a search plan.",
        Category = "Resources",
        Level = CourseLevel.Intermediate,
        AccentColor = "#E0803B",
        Glyph = "🐕",
        TargetRoles = { LearnerRole.K9Handler, LearnerRole.FieldSearcher },
        Lessons =
        {
            Lesson(1, "How Scent Works", "Scent theory, cones, and pooling.", 22),
            Lesson(2, "Air-Scent vs. Trailing", "Choosing the right discipline.", 20),
            Lesson(3, "Deploying K9 Teams", "Briefing, tasking, and debriefing dog teams.", 22)
        }
    };

    /// <summary>
    /// The map course has three lessons. SeedEnrollments and SeedRecentlyViewed rely on index 1
    /// being "Compass Navigation".
    /// </summary>
    private static Course BuildMapNavigation() => new()
    {
        Id = StableId.For("course:Map, Compass & GPS"),
        Title = "Map, Compass & GPS",
        Subtitle = "Land navigation for searchers",
        Description = "Read topographic maps, navigate by compass, use UTM and lat/long, and operate a GPS to record tracks and mark clues accurately.",
        Category = "Field Skills",
        Level = CourseLevel.Fundamentals,
        AccentColor = "#C0504D",
        Glyph = "🗺",
        TargetRoles = { LearnerRole.FieldSearcher, LearnerRole.DroneOperator },
        Lessons =
        {
            Lesson(1, "Reading Topographic Maps", "Contours, scale, and terrain association.", 24),
            Lesson(2, "Compass Navigation", "Bearings, declination, and following a heading.", 22),
            Lesson(3, "Coordinates & GPS", "UTM, lat/long, and recording accurate positions.", 26)
        }
    };

    private static Course BuildSearchManager() => new()
    {
        Id = StableId.For("course:Search Manager Certification"),
        Title = "Search Manager Certification",
        Subtitle = "Plan, manage, and debrief a full search operation",
        Description = "The capstone for search managers: turn theory into a complete, defensible search plan, manage resources across operational periods, and lead debriefs.",
        Category = "Command",
        Level = CourseLevel.Advanced,
        AccentColor = "#3B6FE0",
        Glyph = "🧭",
        TargetRoles = { LearnerRole.SearchManager },
        GrantsCertification = "Search Manager",
        Lessons =
        {
            Lesson(1, "Initial Response", "The first hour: containment and investigation.", 26),
            Lesson(2, "Building the Search Plan", "From POA to segment tasking.", 32),
            Lesson(3, "Managing Operational Periods", "Sustaining and adapting the operation.", 28),
            Lesson(4, "Suspension & Debrief", "Defensible decisions and learning reviews.", 22)
        }
    };

    private void SeedEnrollments()
    {
        var c1 = _wildernessFundamentals;
        // Lookups by title use First, which throws InvalidOperationException if the title or a
        // Video section is missing. Renaming that lesson, or building it without a video section,
        // breaks construction.
        var podLesson = c1.Lessons.First(l => l.Title == "Probability of Detection");
        // Marks every lesson except the POD lesson as done: 5 of 6 lessons, so Progress is 5 / 6 ≈
        // 0.83, and the POD lesson is where the learner resumes.
        var c1Completed = c1.Lessons.Where(l => l.Id != podLesson.Id).Select(l => l.Id).ToHashSet();

        Enrollments.Add(new Enrollment
        {
            UserId = CurrentUser.Id,
            CourseId = c1.Id,
            Status = ProgressStatus.InProgress,
            Progress = (double)c1Completed.Count / c1.LessonCount,
            LastAccessed = DateTime.Now.AddHours(-3),
            CurrentLessonId = podLesson.Id,
            CurrentSectionId = podLesson.Sections.First(s => s.Kind == SectionKind.Video).Id,
            CompletedLessonIds = c1Completed
        });

        // The completed course lists every lesson id, consistent with Progress = 1.0.
        Enrollments.Add(new Enrollment
        {
            UserId = CurrentUser.Id,
            CourseId = _incidentCommand.Id,
            Status = ProgressStatus.Completed,
            Progress = 1.0,
            LastAccessed = DateTime.Now.AddDays(-2),
            CompletedLessonIds = _incidentCommand.Lessons.Select(l => l.Id).ToHashSet()
        });

        // One of three lessons is done, so Progress is 1 / 3 ≈ 0.33, and the learner resumes at
        // the first section of lesson index 1.
        Enrollments.Add(new Enrollment
        {
            UserId = CurrentUser.Id,
            CourseId = _mapNav.Id,
            Status = ProgressStatus.InProgress,
            Progress = 1.0 / _mapNav.LessonCount,
            LastAccessed = DateTime.Now.AddDays(-1),
            CurrentLessonId = _mapNav.Lessons[1].Id,
            CurrentSectionId = _mapNav.Lessons[1].Sections.First().Id,
            CompletedLessonIds = [_mapNav.Lessons[0].Id]
        });

        // This enrollment has just started: no completed lessons are set, and the learner resumes
        // at the first section of the first lesson.
        Enrollments.Add(new Enrollment
        {
            UserId = CurrentUser.Id,
            CourseId = _searchManager.Id,
            Status = ProgressStatus.InProgress,
            Progress = 0.0,
            LastAccessed = DateTime.Now.AddDays(-5),
            CurrentLessonId = _searchManager.Lessons[0].Id,
            CurrentSectionId = _searchManager.Lessons[0].Sections.First().Id
        });
    }

    private void SeedCertifications()
    {
        // Dates are relative to today, so expiry status looks the same on every launch. One
        // certification expires in 18 days and one expired 12 days ago, which lets both the
        // expiring and the expired states show.
        Certifications.Add(new Certification { Name = "Search Manager", IssuingBody = "State SAR Council", IssuedOn = DateTime.Today.AddDays(-201), ExpiresOn = DateTime.Today.AddDays(164), CertificateId = "SM-2025-0417" });
        Certifications.Add(new Certification { Name = "ICS-200", IssuingBody = "Emergency Management Institute", IssuedOn = DateTime.Today.AddDays(-40), ExpiresOn = DateTime.Today.AddDays(700), CertificateId = "ICS200-88213" });
        Certifications.Add(new Certification { Name = "Wilderness First Aid", IssuingBody = "Red Cross", IssuedOn = DateTime.Today.AddDays(-712), ExpiresOn = DateTime.Today.AddDays(18), CertificateId = "WFA-33917" });
        Certifications.Add(new Certification { Name = "CPR / AED", IssuingBody = "American Heart Association", IssuedOn = DateTime.Today.AddDays(-350), ExpiresOn = DateTime.Today.AddDays(-12), CertificateId = "CPR-55021" });
    }

    /// <summary>
    /// Achievement timestamps line up with the seeded activity: the incident command one matches
    /// that course's completion two days ago.
    /// </summary>
    private void SeedAchievements()
    {
        Achievements.Add(new Achievement { Title = "Completed Incident Command", Glyph = "🏆", Description = "Finished the Incident Command System course.", EarnedOn = DateTime.Now.AddDays(-2), ExperienceAwarded = 500 });
        Achievements.Add(new Achievement { Title = "6-Day Streak", Glyph = "🔥", Description = "Learned six days in a row. Keep it going!", EarnedOn = DateTime.Now.AddHours(-3), ExperienceAwarded = 120 });
        Achievements.Add(new Achievement { Title = "Sharp Shooter", Glyph = "🎯", Description = "Scored 100% on a lesson quiz.", EarnedOn = DateTime.Now.AddDays(-4), ExperienceAwarded = 150 });
        Achievements.Add(new Achievement { Title = "Navigator", Glyph = "🧭", Description = "Completed your first land-navigation lesson.", EarnedOn = DateTime.Now.AddDays(-6), ExperienceAwarded = 100 });
    }

    private void SeedScenarios()
    {
        Scenarios.Add(new Scenario
        {
            Title = "Missing Alzheimer's Subject",
            Hook = "A 72-year-old with Alzheimer's disappeared 5 hours ago. What do you deploy first?",
            AccentColor = "#F2711C",
            Glyph = "🧩",
            Level = CourseLevel.Intermediate,
            EstimatedMinutes = 12,
            Situation = "A 72-year-old Alzheimer's patient disappeared from a rural home five hours ago. Family last saw them heading toward the tree line behind the property. You are the search manager assembling the initial response.",
            Facts = {
                new ScenarioFact { Label = "Time Missing", Value = "5 hours", Glyph = "⏱" },
                new ScenarioFact { Label = "Temperature", Value = "42°F", Glyph = "🌡" },
                new ScenarioFact { Label = "Weather", Value = "Rain expected", Glyph = "🌧" },
                new ScenarioFact { Label = "Terrain", Value = "Wooded", Glyph = "🌲" },
                new ScenarioFact { Label = "Subject", Value = "72 y/o, Alzheimer's", Glyph = "👤" }
            },
            Question = "Which resource should be your first priority to deploy?",
            Choices = {
                new ScenarioChoice { Label = "Ground Team along probable travel routes", IsRecommended = true, Feedback = "Correct. The best first priority is a Ground Team on probable travel routes. Alzheimer's subjects typically keep traveling in a direct line until they encounter an obstacle (fence, stream, dense brush). Locating and covering those probable routes quickly gives the highest probability of detection in the first operational period." },
                new ScenarioChoice { Label = "K9 (Air-Scent) team", Feedback = "Valuable, but not first. K9 deployment is a strong asset and should be requested early, yet with rain expected and scent conditions changing, covering probable travel routes with a ground team is usually the higher first priority. Task K9 to promising segments as it arrives." },
                new ScenarioChoice { Label = "Drone / air scent search of the field", Feedback = "Not the strongest first move. A drone can help on open terrain, but the subject headed into woods where canopy limits aerial detection, and failing light plus rain reduce its value. Prioritize probable travel routes first, then use the drone on open segments." }
            }
        });

        Scenarios.Add(new Scenario
        {
            Title = "Overdue Day Hiker",
            Hook = "An experienced hiker is 4 hours overdue on a loop trail. Set your containment.",
            AccentColor = "#2D9CDB",
            Glyph = "🥾",
            Level = CourseLevel.Fundamentals,
            EstimatedMinutes = 10,
            Situation = "A fit, experienced 35-year-old day hiker planned a 6-mile loop and is now 4 hours overdue. Their vehicle is still at the trailhead. Light is fading.",
            Facts = {
                new ScenarioFact { Label = "Time Overdue", Value = "4 hours", Glyph = "⏱" },
                new ScenarioFact { Label = "Daylight", Value = "~90 min left", Glyph = "🌅" },
                new ScenarioFact { Label = "Terrain", Value = "Mountain loop", Glyph = "⛰" },
                new ScenarioFact { Label = "Subject", Value = "Experienced hiker", Glyph = "👤" }
            },
            Question = "What is the most effective first action?",
            Choices = {
                new ScenarioChoice { Label = "Establish trailhead containment & hasty the loop", IsRecommended = true, Feedback = "Correct. Contain the trailhead (the known point) and run a hasty search of the trail loop. For a mobile, experienced subject on a defined trail, a fast hasty team covering the route has a high probability of contact before committing large grid resources." },
                new ScenarioChoice { Label = "Grid search the entire basin", Feedback = "Premature. A full grid is resource-intensive and slow. With a defined trail and a mobile subject, start with containment and hasty coverage; escalate to grid only for high-POA segments if the hasty is negative." },
                new ScenarioChoice { Label = "Wait for first light to begin", Feedback = "Risky. Waiting cedes valuable time while temperatures drop. At minimum establish containment and run a hasty of the trail now; reserve technical or hazardous terrain for daylight." }
            }
        });
    }

    private void SeedResources()
    {
        // Each call appends one resource; the int is how many days before today it was last
        // updated, so 14 gives a date two weeks back.
        Add("Lost Person Behavior Field Card", "Quick-reference probabilities by subject category.", ResourceKind.QuickReference, "PDF", "1.2 MB", 14, "📇");
        Add("Search Assignment (ICS 204)", "Standard tasking form for field teams.", ResourceKind.Form, "PDF", "340 KB", 30, "📝");
        Add("Topographic Map — Sample Sector", "Example 1:24,000 quad with UTM grid.", ResourceKind.Map, "PDF", "8.6 MB", 60, "🗺");
        Add("Hasty Team SOP", "Standard operating procedure for hasty searches.", ResourceKind.Sop, "PDF", "620 KB", 21, "📋");
        Add("Search Plan Template", "Editable operational-period planning template.", ResourceKind.Template, "DOCX", "180 KB", 7, "📄");
        Add("Ground Searcher Field Guide", "Pocket guide to clue awareness and safety.", ResourceKind.FieldGuide, "PDF", "4.1 MB", 45, "📕");
        Add("Radio Communications Checklist", "Pre-mission comms check and etiquette.", ResourceKind.Checklist, "PDF", "210 KB", 10, "✅");
        Add("Incident Command Pocket Guide", "ICS structure and role reminders.", ResourceKind.Manual, "PDF", "2.3 MB", 90, "📘");

        // This local function reaches the instance's Resources list, which keeps each seed line
        // down to its varying values.
        void Add(string title, string desc, ResourceKind kind, string type, string size, int daysAgo, string glyph) =>
            Resources.Add(new ResourceItem
            {
                Title = title, Description = desc, Kind = kind,
                FileType = type, SizeLabel = size,
                UpdatedOn = DateTime.Today.AddDays(-daysAgo), Glyph = glyph
            });
    }

    private void SeedRecentlyViewed()
    {
        // Recent activity points at the same lessons the enrollments are on. LessonTitle is
        // written out by hand rather than read from the lesson, so it must be kept in step with
        // the lesson index.
        var c1 = _wildernessFundamentals;
        RecentlyViewed.Add(new ActivityItem
        {
            CourseId = c1.Id, LessonId = c1.Lessons[2].Id,
            CourseTitle = c1.Title, LessonTitle = "Probability of Detection",
            ViewedAt = DateTime.Now.AddHours(-3), Glyph = "📈"
        });
        RecentlyViewed.Add(new ActivityItem
        {
            CourseId = _mapNav.Id, LessonId = _mapNav.Lessons[1].Id,
            CourseTitle = _mapNav.Title, LessonTitle = "Compass Navigation",
            ViewedAt = DateTime.Now.AddDays(-1), Glyph = "🧭"
        });
        // Index 3 is the fourth and last incident command lesson, "The Planning Cycle".
        RecentlyViewed.Add(new ActivityItem
        {
            CourseId = _incidentCommand.Id, LessonId = _incidentCommand.Lessons[3].Id,
            CourseTitle = _incidentCommand.Title, LessonTitle = "The Planning Cycle",
            ViewedAt = DateTime.Now.AddDays(-2), Glyph = "🗂"
        });
    }

    private void SeedNotifications()
    {
        // The message text is fixed and not derived from the data: "18 days" matches the seeded
        // expiry, and the streak message below matches the seeded StreakDays of 6. Changing either
        // seed does not update these messages.
        Notifications.Add(new NotificationItem
        {
            Title = "Certification expiring",
            Glyph = "⚠",
            Message = "Your Wilderness First Aid expires in 18 days. Schedule a renewal.",
            CreatedAt = DateTime.Now.AddHours(-5)
        });
        Notifications.Add(new NotificationItem
        {
            Title = "Keep your streak alive",
            Glyph = "🔥",
            Message = "You're on a 6-day streak — complete a lesson today to reach 7.",
            CreatedAt = DateTime.Now.AddHours(-8)
        });
        // Only this notification starts as read, so the seed shows both read and unread states.
        Notifications.Add(new NotificationItem
        {
            Title = "New scenario available",
            Glyph = "🧩",
            Message = "\"Overdue Day Hiker\" was added to Scenario Training.",
            CreatedAt = DateTime.Now.AddDays(-1),
            IsRead = true
        });
    }
}
