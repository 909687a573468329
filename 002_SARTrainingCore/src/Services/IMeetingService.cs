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
    /// <summary>Hours per attending member across all meetings in the given
    /// date range.</summary>
    IReadOnlyDictionary<Guid, double> MemberHours(DateTime from, DateTime to);
}
