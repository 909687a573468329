/*
 * Records navigation calls for tests in place of the WPF navigation service. Each method appends
 * its name, plus an argument when there is one, to Calls. Methods that open a specific item first
 * set the matching Pending property, so a view model built next can read it as it would from the
 * real service. Pending values are never cleared here; a later call only replaces the ones it
 * sets.
 */
using SARTraining.App.Services;

namespace SARTraining.Tests;

/// <summary>
/// Stands in for NavigationService, which drives WPF: records each call as "Method" or
/// "Method:argument" and sets the Pending values the way the real one does, so a test can build
/// the target page's view model next.
/// </summary>
public sealed class NavRecorder : INavigationService
{
    /// <summary>
    /// Every call in order, as strings that tests compare.
    /// </summary>
    public List<string> Calls { get; } = new();
    /// <summary>
    /// Null before any call.
    /// </summary>
    public string? Last => Calls.LastOrDefault();

    /// <summary>
    /// Set by OpenCourse, OpenLesson, OpenCourseEditor and OpenLessonEditor.
    /// </summary>
    public Course? PendingCourse { get; set; }
    public Lesson? PendingLesson { get; set; }
    public Certification? PendingCertification { get; set; }
    public Guid? PendingMemberId { get; set; }
    public Guid? PendingGearId { get; set; }
    public Guid? PendingTrainingSessionId { get; set; }
    /// <summary>
    /// Shared by OpenIncidentEditor and OpenPlanning, so either call overwrites the other's id.
    /// </summary>
    public Guid? PendingIncidentId { get; set; }
    public Guid? PendingAnimalId { get; set; }
    public Guid? PendingVehicleId { get; set; }
    public Guid? PendingDroneId { get; set; }
    public Guid? PendingRadioId { get; set; }
    public Guid? PendingMedicalMemberId { get; set; }
    public Guid? PendingMeetingId { get; set; }

    /// <summary>
    /// A null argument logs the bare name, so OpenMemberEditor(null) records "OpenMemberEditor"; an
    /// id records the name, a colon and the Guid's default text.
    /// </summary>
    private void Log(string call, object? arg = null) => Calls.Add(arg is null ? call : $"{call}:{arg}");

    /// <summary>
    /// Only the type's short Name is logged, without its namespace.
    /// </summary>
    public void Navigate(Type pageType) => Log(nameof(Navigate), pageType.Name);
    public void OpenAlerts() => Log(nameof(OpenAlerts));
    public void OpenSearch() => Log(nameof(OpenSearch));
    public void OpenCourse(Course course) { PendingCourse = course; Log(nameof(OpenCourse), course.Title); }
    /// <summary>
    /// Sets both the course and the lesson, but logs only the lesson's title.
    /// </summary>
    public void OpenLesson(Course course, Lesson lesson) { PendingCourse = course; PendingLesson = lesson; Log(nameof(OpenLesson), lesson.Title); }
    public void GoToDashboard() => Log(nameof(GoToDashboard));
    /// <summary>
    /// Logged by CertificateId rather than by title.
    /// </summary>
    public void OpenCertificate(Certification certification) { PendingCertification = certification; Log(nameof(OpenCertificate), certification.CertificateId); }
    public void OpenCertifications() => Log(nameof(OpenCertifications));
    public void OpenAuthoring() => Log(nameof(OpenAuthoring));
    public void OpenCourseEditor(Course course) { PendingCourse = course; Log(nameof(OpenCourseEditor), course.Title); }
    public void OpenLessonEditor(Course course, Lesson lesson) { PendingCourse = course; PendingLesson = lesson; Log(nameof(OpenLessonEditor), lesson.Title); }
    public void OpenMembers() => Log(nameof(OpenMembers));
    /// <summary>
    /// A null id is stored too, replacing any earlier member id.
    /// </summary>
    public void OpenMemberEditor(Guid? memberId) { PendingMemberId = memberId; Log(nameof(OpenMemberEditor), memberId); }
    public void OpenGear() => Log(nameof(OpenGear));
    public void OpenGearEditor(Guid? gearId = null) { PendingGearId = gearId; Log(nameof(OpenGearEditor), gearId); }
    public void OpenTraining() => Log(nameof(OpenTraining));
    public void OpenTrainingSessionEditor(Guid? sessionId) { PendingTrainingSessionId = sessionId; Log(nameof(OpenTrainingSessionEditor), sessionId); }
    public void OpenTrainingCodes() => Log(nameof(OpenTrainingCodes));
    public void OpenIncidents() => Log(nameof(OpenIncidents));
    public void OpenIncidentEditor(Guid? incidentId) { PendingIncidentId = incidentId; Log(nameof(OpenIncidentEditor), incidentId); }
    /// <summary>
    /// Takes a non-null id, unlike the incident editor.
    /// </summary>
    public void OpenPlanning(Guid incidentId) { PendingIncidentId = incidentId; Log(nameof(OpenPlanning), incidentId); }
    public void OpenAnimals() => Log(nameof(OpenAnimals));
    public void OpenAnimalEditor(Guid? animalId) { PendingAnimalId = animalId; Log(nameof(OpenAnimalEditor), animalId); }
    public void OpenVehicles() => Log(nameof(OpenVehicles));
    public void OpenVehicleEditor(Guid? vehicleId) { PendingVehicleId = vehicleId; Log(nameof(OpenVehicleEditor), vehicleId); }
    public void OpenDrones() => Log(nameof(OpenDrones));
    public void OpenDroneEditor(Guid? droneId) { PendingDroneId = droneId; Log(nameof(OpenDroneEditor), droneId); }
    public void OpenCommunications() => Log(nameof(OpenCommunications));
    public void OpenRadioEditor(Guid? radioId) { PendingRadioId = radioId; Log(nameof(OpenRadioEditor), radioId); }
    public void OpenMedical() => Log(nameof(OpenMedical));
    /// <summary>
    /// Uses its own slot, separate from PendingMemberId.
    /// </summary>
    public void OpenMedicalEditor(Guid memberId) { PendingMedicalMemberId = memberId; Log(nameof(OpenMedicalEditor), memberId); }
    public void OpenMeetings() => Log(nameof(OpenMeetings));
    /// <summary>
    /// The optional id defaults to null, which logs the bare call name.
    /// </summary>
    public void OpenMeetingEditor(Guid? meetingId = null) { PendingMeetingId = meetingId; Log(nameof(OpenMeetingEditor), meetingId); }
}
