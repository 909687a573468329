namespace SARTraining.App.ViewModels;

/// <summary>Calendar view modes — Month (default), Week, Day, Year, Agenda</summary>
public enum CalendarViewMode
{
    /// <summary>
    /// Month is the first member, so it is the default value of this enum.
    /// </summary>
    Month,
    Week,
    Day,
    Year,
    Agenda
}
