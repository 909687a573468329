using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// Mutable dues row bound to a grid: edits persist straight back to the dues record.
/// </summary>
public partial class DuesRow : ObservableObject
{
    private readonly IFinanceService _finance;
    private readonly DuesRecord _record;

    public Guid Id { get; }
    public string MemberName { get; }

    public DuesRow(DuesRecord d, IFinanceService finance) {
        _finance = finance;
        Id = d.Id;
        // The fallback name is only shown in the row; Persist never writes the name back.
        MemberName = d.MemberName ?? "(member)";
        _record = d;
        // Setting backing fields rather than properties keeps the change hooks from firing, so
        // building a row does not trigger a save.
        _amount = d.Amount;
        _status = d.Status;
        _method = d.Method;
    }

    [ObservableProperty] private decimal _amount;
    [ObservableProperty] private DuesStatus _status;
    [ObservableProperty] private string _method;

    partial void OnAmountChanged(decimal value)        => Persist();
    partial void OnStatusChanged(DuesStatus value)     => Persist();
    partial void OnMethodChanged(string? value)        => Persist();

    private void Persist() {
        _record.Amount = Amount;
        _record.Status = Status;
        // A null method is stored as an empty string, and surrounding spaces are dropped.
        _record.Method = Method?.Trim() ?? string.Empty;
        // Each single edit saves the whole record.
        _finance.SaveDues(_record);
    }
}

/// <summary>
/// Mutable donation row bound to the grid: ToDonation turns the edited values back into a record.
/// </summary>
public partial class DonationRow : ObservableObject
{
    public Guid Id { get; }

    public DonationRow(Donation d) {
        Id = d.Id;
        _donorName = d.DonorName;
        _donorType = d.DonorType;
        _amount = d.Amount;
        _date = d.Date;
        _kind = d.Kind;
        _fund = d.Fund;
        _acknowledged = d.Acknowledged;
        _notes = d.Notes;
    }

    [ObservableProperty] private string _donorName;
    [ObservableProperty] private DonorType _donorType;
    [ObservableProperty] private decimal _amount;
    [ObservableProperty] private DateTime _date;
    [ObservableProperty] private DonationKind _kind;
    [ObservableProperty] private string _fund;
    [ObservableProperty] private bool _acknowledged;
    [ObservableProperty] private string _notes;

    /// <summary>
    /// Carries the original Id so the new Donation refers to the same donation.
    /// </summary>
    public Donation ToDonation() => new() {
        Id = Id,
        DonorName = DonorName.Trim(),
        DonorType = DonorType,
        Amount = Amount,
        Date = Date,
        Kind = Kind,
        Fund = Fund.Trim(),
        Acknowledged = Acknowledged,
        Notes = Notes.Trim()
    };
}
