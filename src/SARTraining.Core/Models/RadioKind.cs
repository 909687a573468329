/*
 * Radio equipment form factors, from handheld to repeater and pager.
 */
namespace SARTraining.Core.Models;

public enum RadioKind
{
    Handheld,
    Mobile,
    Base,
    Repeater,
    PagerReceiver,
    Other
}
