/*
 * Returns calendar events between a start date and an end date.
 */
namespace SARTraining.Core.Services;

public interface ICalendarService
{
    IReadOnlyList<CalendarEvent> GetEvents(DateTime fromDate, DateTime toDate);
}
