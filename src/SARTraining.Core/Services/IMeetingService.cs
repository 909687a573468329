using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Meeting minutes.
/// </summary>
public interface IMeetingService
{
    /// <summary>
    /// Service over meeting minutes and the hours counted from attendance.
    /// </summary>
    IReadOnlyList<Meeting> GetMeetings();
    Meeting? GetMeeting(Guid id);
    void Save(Meeting meeting);
    void Delete(Guid id);
    /// <summary>A fresh meeting with defaults.</summary>
    Meeting CreateNew();
    /// <summary>Sum of meeting hours per member between two dates (inclusive) — fills the
    /// training-report "Business Meeting" category.</summary>
    IReadOnlyDictionary<Guid, double> MemberHours(DateTime from, DateTime to);
}
