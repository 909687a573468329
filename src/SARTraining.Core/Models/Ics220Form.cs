namespace SARTraining.Core.Models;

/// <summary>
/// All fields are free-text strings; no value is parsed or checked here.
/// </summary>
public record Ics220Aircraft(
    string CallSign,
    string Type,
    string Function,
    string Pilot,
    string Status,
    string Sensors);

public record Ics220Channel(
    string Name,
    string Zone,
    string RxTx,
    string Notes);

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
