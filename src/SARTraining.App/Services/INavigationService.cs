using SARTraining.Core.Models;

namespace SARTraining.App.Services;

/// <summary>The outcome of the last "check for updates" attempt, for showing an honest status.</summary>
public enum RefreshOutcome { NoToken, Valid, Revoked, Expired, NotActivated, Unreachable }

/// <summary>Abstraction over Wpf.Ui's <c>INavigationService</c> so ViewModels don't depend on the UI framework.</summary>
public interface INavigationService
{
    /// <summary>A specific course to open on the detail page.</summary>
    Course? PendingCourse { get; }

    /// <summary>A specific lesson to open in the viewer.</summary>
    Lesson? PendingLesson { get; }

    /// <summary>A certification to preview.</summary>
    Certification? PendingCertification { get; }

    /// <summary>Member id to open on the member detail page.</summary>
    Guid? PendingMemberId { get; }

    /// <summary>Gear id to open for editing.</summary>
    Guid? PendingGearId { get; }

    /// <summary>Training session id to open for editing.</summary>
    Guid? PendingTrainingSessionId { get; }

    /// <summary>Incident id to open for planning.</summary>
    Guid? PendingIncidentId { get; }

    /// <summary>Animal id to open for editing.</summary>
    Guid? PendingAnimalId { get; }

    /// <summary>Vehicle id to open for editing.</summary>
    Guid? PendingVehicleId { get; }

    /// <summary>Drone id to open for editing.</summary>
    Guid? PendingDroneId { get; }

    /// <summary>Radio id to open for editing.</summary>
    Guid? PendingRadioId { get; }

    /// <summary>
    /// Navigate goes by page type only and sets none of the Pending values.
    /// </summary>
    void Navigate(Type pageType);
    void OpenAlerts();
    void OpenSearch();
    /// <summary>
    /// OpenCourse sets PendingCourse for the detail page to pick up after navigation.
    /// </summary>
    void OpenCourse(Course course);
    /// <summary>
    /// The lesson opens in the viewer within its course, with both passed together.
    /// </summary>
    void OpenLesson(Course course, Lesson lesson);
    void GoToDashboard();
    void OpenCertificate(Certification certification);
    void OpenCertifications();
    void OpenAuthoring();
    void OpenCourseEditor(Course course);
    void OpenLessonEditor(Course course, Lesson lesson);

    // Team Operations — members, gear and training sessions.
    void OpenMembers();
    /// <summary>
    /// A null id opens the editor without a pending record to load.
    /// </summary>
    void OpenMemberEditor(Guid? memberId);
    void OpenGear();
    void OpenGearEditor(Guid? gearId = null);
    void OpenTraining();
    void OpenTrainingSessionEditor(Guid? sessionId);

    void OpenTrainingCodes();

    // Incidents & Planning — Incidents list → IncidentEdit → TacticalPlanning hub.
    void OpenIncidents();
    void OpenIncidentEditor(Guid? incidentId);
    /// <summary>
    /// Unlike the editors, planning takes a non-null id, since it needs an existing incident.
    /// </summary>
    void OpenPlanning(Guid incidentId);

    // Animal Tracking — Animals → AnimalEdit.
    void OpenAnimals();
    void OpenAnimalEditor(Guid? animalId);

    // Asset Tracking — Vehicles → VehicleEdit.
    void OpenVehicles();
    void OpenVehicleEditor(Guid? vehicleId);

    // Asset Tracking — Drones → DroneEdit.
    void OpenDrones();
    void OpenDroneEditor(Guid? droneId);

    // Asset Tracking — Communications → RadioEdit.
    void OpenCommunications();
    void OpenRadioEditor(Guid? radioId);

    // Medical & Fitness — Medical → MedicalEdit.
    Guid? PendingMedicalMemberId { get; }
    void OpenMedical();
    /// <summary>
    /// Takes a member id, not a record id, and it cannot be null; it sets PendingMedicalMemberId
    /// for the editor to read.
    /// </summary>
    void OpenMedicalEditor(Guid memberId);

    // Document & Meeting Management — Meetings → MeetingEdit.
    Guid? PendingMeetingId { get; }
    void OpenMeetings();
    /// <summary>
    /// A null id opens the meeting editor without a pending meeting to load.
    /// </summary>
    void OpenMeetingEditor(Guid? meetingId = null);
}
