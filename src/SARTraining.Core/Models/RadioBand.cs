/*
 * Radio frequency bands, including Dual and Trunked, plus Other.
 */
namespace SARTraining.Core.Models;

public enum RadioBand
{
    VHF,
    UHF,
    Dual,
    Trunked,
    Other
}
