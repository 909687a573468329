namespace SARTraining.Core.Services;

public interface IAwardsService
{
    /// <summary>
    /// Everything a member has earned or is close to earning — milestone awards, continuing
    /// education, volunteer-hour presentations, and current titles.
    /// </summary>
    IReadOnlyList<RecognitionRow> BuildRecognition();

    IReadOnlyList<Award> GetAwards();
    void SaveAward(Award award);
    void DeleteAward(Guid id);
    /// <summary>
    /// Gives a new unsaved award; SaveAward stores it.
    /// </summary>
    Award CreateNew();

    /// <summary>Categories already in use, for autocomplete in the admin screen.</summary>
    IReadOnlyList<string> KnownCategories();

    /// <summary>Years-of-service plaque tiers.</summary>
    IReadOnlyList<int> ServiceTiers { get; }

    /// <summary>Volunteer hour thresholds that earn a presentation.</summary>
    IReadOnlyList<int> HoursTiers { get; }
}
