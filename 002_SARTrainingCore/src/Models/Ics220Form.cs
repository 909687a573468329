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
