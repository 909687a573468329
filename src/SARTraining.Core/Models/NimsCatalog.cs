/*
 * Holds a fixed catalog of search-and-rescue resource definitions as one static read-only list,
 * built once during type initialization and shared by every caller. Each entry pairs a category
 * and resource kind with a name, a one-line description and an array of typing criteria, one per
 * type level the resource can hold. The entries cover land and swiftwater teams, two canine
 * disciplines, a mounted team and a helicopter resource. The helicopter entry is filed under the
 * aviation category, while every other entry uses search and rescue.
 */
namespace SARTraining.Core.Models;

/// <summary>
/// Built-in NIMS (National Incident Management System) special-team and resource
/// definitions, each with its typing criteria.
/// </summary>
public static class NimsCatalog
{
    /// <summary>
    /// Exposed as IReadOnlyList, so callers see the catalog without add or remove methods on this
    /// property. Within each entry the criteria run from the lowest type number upward, and their
    /// text asks more of lower numbers. For example, a land team needs 48+ hours of
    /// self-sufficiency at Type 1 against 12 hours at Type 3. Not every level appears: the canine
    /// teams list only Types 1 and 2, and the mounted team only Types 2 and 3. A lookup of a given
    /// type within an entry can therefore find no criterion.
    /// </summary>
    public static IReadOnlyList<NimsResourceDefinition> SarDefinitions { get; } = new List<NimsResourceDefinition>
    {
        // ---------------------------------------------------------------
        // SEARCH AND RESCUE — land-based teams (personnel + equipment)
        // ---------------------------------------------------------------
        new(NimsCategory.SearchAndRescue, "Search and Rescue Team (Land)", NimsResourceKind.Team,
            "Ground search and rescue for lost or missing persons in wilderness/rural terrain.",
            new NimsTypeCriterion[]
            {
                new NimsTypeCriterion(NimsType.Type1,
                    "Technical rope/high-angle rescue, night operations, self-sufficient 48+ hrs, " +
                    "advanced navigation & tracking."),
                new NimsTypeCriterion(NimsType.Type2,
                    "Low-angle rescue, night operations, self-sufficient 24 hrs, GPS navigation and " +
                    "evidence preservation."),
                new NimsTypeCriterion(NimsType.Type3,
                    "Hasty and grid search, basic first aid, self-sufficient 12 hrs, map/compass navigation."),
                new NimsTypeCriterion(NimsType.Type4,
                    "Trained searchers for containment and grid search under supervision; limited self-sufficiency.")
            }
        ),

        new(NimsCategory.SearchAndRescue, "Swiftwater / Flood Search and Rescue Team", NimsResourceKind.Team,
            "In-water and shore-based rescue in moving water and flood conditions.",
            new NimsTypeCriterion[]
            {
                new NimsTypeCriterion(NimsType.Type1,
                    "In-water contact rescue, boat operations, night ops, technical rope in swiftwater."),
                new NimsTypeCriterion(NimsType.Type2,
                    "Boat-based and in-water rescue, shore-based rope systems, night operations."),
                new NimsTypeCriterion(NimsType.Type3,
                    "Shore-based and wading rescue, throw-bag and rope-based techniques."),
                new NimsTypeCriterion(NimsType.Type4,
                    "Awareness/support: shore support, spotting, and non-entry assistance.")
            }
        ),

        // ---------------------------------------------------------------
        // SAR CANINE TEAMS (handler + dog = canine team)
        // ---------------------------------------------------------------
        new(NimsCategory.SearchAndRescue, "SAR Canine Team — Wilderness Air Scent", NimsResourceKind.Canine,
            "Handler + certified dog that detects and locates human scent over an area.",
            new NimsTypeCriterion[]
            {
                new NimsTypeCriterion(NimsType.Type1,
                    "Certified for large-area wilderness air scent, night operations, aircraft-transportable."),
                new NimsTypeCriterion(NimsType.Type2,
                    "Certified for area air scent search in wilderness/rural terrain, day operations.")
            }
        ),

        new(NimsCategory.SearchAndRescue, "SAR Canine Team — Human Remains Detection", NimsResourceKind.Canine,
            "Handler + dog certified to detect the scent of human remains (land and/or water).",
            new NimsTypeCriterion[]
            {
                new NimsTypeCriterion(NimsType.Type1,
                    "Certified land + water HRD, disaster/rubble capable, night operations."),
                new NimsTypeCriterion(NimsType.Type2,
                    "Certified land HRD in wilderness/rural terrain.")
            }
        ),

        // ---------------------------------------------------------------
        // HORSE / EQUINE TEAMS
        // ---------------------------------------------------------------
        new(NimsCategory.SearchAndRescue, "Mounted (Equine) Search Team", NimsResourceKind.Equine,
            "Horse-mounted searchers extending coverage over open and rugged terrain.",
            new NimsTypeCriterion[]
            {
                new NimsTypeCriterion(NimsType.Type2,
                    "Trained mounted searchers, self-sufficient with animal care, day/night operations."),
                new NimsTypeCriterion(NimsType.Type3,
                    "Trained mounted searchers for grid/containment in accessible terrain, day operations.")
            }
        ),

        // ---------------------------------------------------------------
        // AIRCRAFT (personnel + equipment)
        // ---------------------------------------------------------------
        new(NimsCategory.Aviation, "Helicopter Search and Rescue", NimsResourceKind.Aircraft,
            "Rotor-wing aircraft and crew for aerial search, hoist, and extraction.",
            new NimsTypeCriterion[]
            {
                new NimsTypeCriterion(NimsType.Type1,
                    "Hoist/short-haul rescue, night-vision operations, high-altitude capable."),
                new NimsTypeCriterion(NimsType.Type2,
                    "Aerial search and landing-zone extraction, day/night operations."),
                new NimsTypeCriterion(NimsType.Type3,
                    "Aerial search and observation, day operations.")
            }
        )
    };
}
