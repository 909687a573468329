/*
 * Incident categories; Search is value 0 and the enum default.
 */
namespace SARTraining.Core.Models;

public enum IncidentType
{
    Search,
    Rescue,
    Recovery,
    Standby,
    PublicAssist,
    Other,
    Damage
}
