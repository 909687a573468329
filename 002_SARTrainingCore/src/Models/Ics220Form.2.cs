using System.Collections.Generic;

namespace SARTraining.Core.Models;

/// <summary>
/// A built ICS-220 (Air Operations summary) ready to fill — the aircraft rows and air-to-ground
/// comms. Pure data.
/// </summary>
public record Ics220Form(
    IcsHeader Header,
    string? OperationalPeriodLabel,
    IReadOnlyList<Ics220Aircraft> Aircraft,
    IReadOnlyList<Ics220Channel> AirComms,
    bool HasData);
