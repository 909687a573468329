namespace SARTraining.Core.Models;

/// <summary>
/// Analog voice vs. a digital trunked/direct-mode radio (DMR/P25/NXDN/etc.) — digital systems
/// route by talkgroup/ID rather than raw frequency.
/// </summary>
public enum RadioMode
{
    /// <summary>
    /// Mixed covers radios that run more than one mode.
    /// </summary>
    Analog,
    DMR,
    P25,
    NXDN,
    Fusion,
    DStar,
    Mixed
}
