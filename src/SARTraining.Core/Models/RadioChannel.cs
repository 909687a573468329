namespace SARTraining.Core.Models;

/// <summary>
/// One programmed channel preset for a radio. Simplex channels leave the TX
/// side blank.
/// </summary>
public class RadioChannel
{
    public Guid Id { get; set; } = Guid.NewGuid();

    /// <summary>Channel number on the radio.</summary>
    public int Number { get; set; }

    public string Name { get; set; } = string.Empty;
    public string Zone { get; set; } = string.Empty;

    /// <summary>Analog or digital mode for this channel.</summary>
    public RadioMode Mode { get; set; }

    /// <summary>Receive frequency in MHz, e.g. "146.5200".</summary>
    public string RxFrequency { get; set; } = string.Empty;

    /// <summary>Transmit frequency in MHz; blank for simplex.</summary>
    public string TxFrequency { get; set; } = string.Empty;

    /// <summary>Receive tone (e.g. "Tone 123.0"); blank when not used.</summary>
    public string RxTone { get; set; } = string.Empty;

    /// <summary>Transmit tone (e.g. "Tone 131.8").</summary>
    public string TxTone { get; set; } = string.Empty;

    /// <summary>
    /// Channels hold no radio id, so which radio they belong to is recorded elsewhere.
    /// </summary>
    public string Notes { get; set; } = string.Empty;
}
