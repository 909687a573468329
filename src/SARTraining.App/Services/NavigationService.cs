/*
 * Each Pending value is only ever overwritten and never cleared here, so it keeps its last value
 * until the next call that sets it. Editor and detail methods store their argument first and then
 * call Navigate, so the value is already in place when the page's view model is built. Navigate
 * asks the optional area resolver to select the page's area before telling the view to move.
 */
using SARTraining.App.Views.Pages;
using SARTraining.Core.Models;
using Wpf.Ui.Controls;

namespace SARTraining.App.Services;

/// <summary>
/// Drives the main window's NavigationView. Each <c>Open…</c> method first sets the Pending value
/// the target page's view model reads in its constructor, then lets the main window switch to the
/// page's area, then navigates.
/// </summary>
public class NavigationService : INavigationService
{
    /// <summary>
    /// Null until SetNavigationView is called; until then Navigate only runs the area resolver and
    /// does not move.
    /// </summary>
    private NavigationView? _view;
    /// <summary>
    /// Optional; when it is not set, navigation goes ahead without selecting an area.
    /// </summary>
    private Action<Type>? _resolveArea;

    /// <summary>
    /// PendingCourse is shared by the course, lesson, course-editor and lesson-editor pages, so
    /// whichever of those methods ran last decides what each of them reads.
    /// </summary>
    public Course? PendingCourse { get; private set; }
    public Lesson? PendingLesson { get; private set; }
    public Certification? PendingCertification { get; private set; }
    /// <summary>
    /// Nullable ids are stored exactly as given, including null, for the target page to read.
    /// </summary>
    public Guid? PendingMemberId { get; private set; }
    public Guid? PendingGearId { get; private set; }
    public Guid? PendingTrainingSessionId { get; private set; }
    public Guid? PendingIncidentId { get; private set; }
    public Guid? PendingAnimalId { get; private set; }
    public Guid? PendingVehicleId { get; private set; }
    public Guid? PendingDroneId { get; private set; }
    public Guid? PendingRadioId { get; private set; }
    /// <summary>
    /// Holds a member id rather than the id of a separate medical record, and OpenMedicalEditor
    /// never sets it to null.
    /// </summary>
    public Guid? PendingMedicalMemberId { get; private set; }
    public Guid? PendingMeetingId { get; private set; }

    /// <summary>The main window's NavigationView; navigation does nothing before it is set.</summary>
    public void SetNavigationView(NavigationView view) => _view = view;

    /// <summary>Called with the target page type before each navigation, to select its area.</summary>
    public void SetAreaResolver(Action<Type> resolveArea) => _resolveArea = resolveArea;

    /// <summary>
    /// The area is selected before the view moves, so the main window's area already matches the
    /// page when it appears.
    /// </summary>
    public void Navigate(Type pageType)
    {
        _resolveArea?.Invoke(pageType);
        _view?.Navigate(pageType);
    }

    public void OpenAlerts() => Navigate(typeof(AlertsPage));
    public void OpenSearch() => Navigate(typeof(SearchPage));
    public void GoToDashboard() => Navigate(typeof(DashboardPage));

    public void OpenCourse(Course course)
    {
        PendingCourse = course;
        Navigate(typeof(CourseDetailPage));
    }

    /// <summary>
    /// Both values are set, because the lesson page reads its course as well as its lesson.
    /// </summary>
    public void OpenLesson(Course course, Lesson lesson)
    {
        PendingCourse = course;
        PendingLesson = lesson;
        Navigate(typeof(LessonPlayerPage));
    }

    public void OpenCertificate(Certification certification)
    {
        PendingCertification = certification;
        Navigate(typeof(CertificatePage));
    }

    public void OpenCertifications() => Navigate(typeof(CertificationsPage));
    public void OpenAuthoring() => Navigate(typeof(AuthoringPage));

    /// <summary>
    /// PendingLesson is left untouched here and keeps whatever value was set before.
    /// </summary>
    public void OpenCourseEditor(Course course)
    {
        PendingCourse = course;
        Navigate(typeof(CourseEditorPage));
    }

    public void OpenLessonEditor(Course course, Lesson lesson)
    {
        PendingCourse = course;
        PendingLesson = lesson;
        Navigate(typeof(LessonEditorPage));
    }

    public void OpenMembers() => Navigate(typeof(MembersPage));

    public void OpenMemberEditor(Guid? memberId)
    {
        PendingMemberId = memberId;
        Navigate(typeof(MemberEditorPage));
    }

    public void OpenGear() => Navigate(typeof(GearPage));

    public void OpenGearEditor(Guid? gearId = null)
    {
        PendingGearId = gearId;
        Navigate(typeof(GearEditorPage));
    }

    public void OpenTraining() => Navigate(typeof(TrainingCalendarPage));

    public void OpenTrainingSessionEditor(Guid? sessionId)
    {
        PendingTrainingSessionId = sessionId;
        Navigate(typeof(TrainingSessionEditorPage));
    }

    public void OpenTrainingCodes() => Navigate(typeof(TrainingCodesPage));
    public void OpenIncidents() => Navigate(typeof(IncidentsPage));

    public void OpenIncidentEditor(Guid? incidentId)
    {
        PendingIncidentId = incidentId;
        Navigate(typeof(IncidentEditorPage));
    }

    /// <summary>
    /// Uses the same slot as the incident editor, so opening planning replaces the id that editor
    /// would read.
    /// </summary>
    public void OpenPlanning(Guid incidentId)
    {
        PendingIncidentId = incidentId;
        Navigate(typeof(PlanningPage));
    }

    public void OpenAnimals() => Navigate(typeof(AnimalsPage));

    public void OpenAnimalEditor(Guid? animalId)
    {
        PendingAnimalId = animalId;
        Navigate(typeof(AnimalEditorPage));
    }

    public void OpenVehicles() => Navigate(typeof(VehiclesPage));

    public void OpenVehicleEditor(Guid? vehicleId)
    {
        PendingVehicleId = vehicleId;
        Navigate(typeof(VehicleEditorPage));
    }

    public void OpenDrones() => Navigate(typeof(DronesPage));

    public void OpenDroneEditor(Guid? droneId)
    {
        PendingDroneId = droneId;
        Navigate(typeof(DroneEditorPage));
    }

    public void OpenCommunications() => Navigate(typeof(CommunicationsPage));

    public void OpenRadioEditor(Guid? radioId)
    {
        PendingRadioId = radioId;
        Navigate(typeof(RadioEditorPage));
    }

    public void OpenMedical() => Navigate(typeof(MedicalPage));

    /// <summary>
    /// The id is required here, unlike the other editors, which accept null.
    /// </summary>
    public void OpenMedicalEditor(Guid memberId)
    {
        PendingMedicalMemberId = memberId;
        Navigate(typeof(MedicalEditorPage));
    }

    public void OpenMeetings() => Navigate(typeof(MeetingsPage));

    /// <summary>
    /// With no argument the pending id becomes null, the same as passing null explicitly.
    /// </summary>
    public void OpenMeetingEditor(Guid? meetingId = null)
    {
        PendingMeetingId = meetingId;
        Navigate(typeof(MeetingEditorPage));
    }
}
