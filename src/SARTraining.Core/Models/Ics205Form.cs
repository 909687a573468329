/*
 * Holds a header and a read-only list of channel rows, with every column kept as a plain string.
 */
namespace SARTraining.Core.Models;

public record Ics205Row(
    string ChannelNumber,
    string Zone,
    string ChannelName,
    string Function,
    string RxFreqTone,
    string TxFreqTone,
    string Mode,
    string Remarks);

public record Ics205Form(
    IcsHeader Header,
    IReadOnlyList<Ics205Row> Rows);
