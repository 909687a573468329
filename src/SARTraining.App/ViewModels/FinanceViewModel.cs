/*
 * Keeps two ledgers for display: yearly dues and donations within a date range, each pulled from
 * the injected finance service into an observable list with summary figures beside it. Changing
 * the selected year rebuilds only the dues side. Changing either date bound rebuilds only the
 * donations side. Commands write through the service first and then reload, so the lists and
 * totals are refetched from the service rather than patched in memory.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>Dues and donations ledger — the association's money records.</summary>
public partial class FinanceViewModel : ObservableObject
{
    /// <summary>
    /// Sole data source; every list and summary below is rebuilt from it.
    /// </summary>
    private readonly IFinanceService _finance;

    /// <summary>Dues for the selected year, one row per member.</summary>
    public ObservableCollection<DuesRow> Dues { get; } = [];

    /// <summary>Donations in the selected date range.</summary>
    public ObservableCollection<DonationRow> Donations { get; } = [];

    public FinanceViewModel(IFinanceService finance)
    {
        _finance = finance;

        Years = new ObservableCollection<int>(finance.DuesYears());
        _selectedYear = Years.FirstOrDefault(y => y == DateTime.Today.Year);
        if (_selectedYear == 0 && Years.Count > 0) { _selectedYear = Years[0]; }

        // Full enum value lists, used as choices for editable row fields.
        DonorTypes = new ObservableCollection<DonorType>(Enum.GetValues<DonorType>());
        DonationKinds = new ObservableCollection<DonationKind>(Enum.GetValues<DonationKind>());
        DuesStatuses = new ObservableCollection<DuesStatus>(Enum.GetValues<DuesStatus>());

        // Donations default to the whole current calendar year, January 1 through December 31.
        _donationsFrom = new DateTime(DateTime.Today.Year, 1, 1);
        _donationsTo = new DateTime(DateTime.Today.Year, 12, 31);

        // The backing fields are assigned directly above, so the generated change hooks do not
        // fire during construction. This single call does the first load instead.
        Reload();
    }

    /// <summary>Years that have dues records.</summary>
    public ObservableCollection<int> Years { get; }

    public ObservableCollection<DonorType> DonorTypes { get; }

    public ObservableCollection<DonationKind> DonationKinds { get; }

    public ObservableCollection<DuesStatus> DuesStatuses { get; }

    /// <summary>The year shown in the dues ledger.</summary>
    [ObservableProperty]
    private int _selectedYear;

    /// <summary>Annual dues amount for new set-ups.</summary>
    [ObservableProperty]
    public partial decimal DefaultDuesAmount { get; set; } = 50m;

    [ObservableProperty]
    private DateTime _donationsFrom;

    [ObservableProperty]
    private DateTime _donationsTo;

    [ObservableProperty]
    public partial string DuesCollected { get; set; } = "$0";

    [ObservableProperty]
    public partial string DuesOutstanding { get; set; } = "$0";

    [ObservableProperty]
    public partial int DuesPaidCount { get; set; }

    [ObservableProperty]
    public partial int DuesUnpaidCount { get; set; }

    [ObservableProperty]
    public partial string DonationsTotal { get; set; } = "$0";

    [ObservableProperty]
    public partial int DonationsCount { get; set; }

    [ObservableProperty]
    public partial int DonationsUnacknowledged { get; set; }

    /// <summary>
    /// Computed from Dues, so it raises no change notice of its own; ReloadDues raises one by hand.
    /// </summary>
    public bool HasNoDues => Dues.Count == 0;

    private void Reload()
    {
        ReloadDues();
        ReloadDonations();
    }

    private void ReloadDues()
    {
        Dues.Clear();
        foreach (var record in _finance.GetDues(SelectedYear))
        {
            Dues.Add(new DuesRow(record, _finance));
        }

        // N0 rounds to whole units with group separators in the current culture. For example,
        // 1234.6 becomes "$1,235" under en-US.
        var summary = _finance.SummarizeDues(SelectedYear);
        DuesCollected = $"${summary.Collected:N0}";
        DuesOutstanding = $"${summary.Outstanding:N0}";
        DuesPaidCount = summary.PaidCount;
        DuesUnpaidCount = summary.UnpaidCount;
        OnPropertyChanged(nameof(HasNoDues));
    }

    private void ReloadDonations()
    {
        Donations.Clear();
        foreach (var d in _finance.GetDonations(DonationsFrom, DonationsTo))
        {
            Donations.Add(new DonationRow(d));
        }

        var summary = _finance.SummarizeDonations(DonationsFrom, DonationsTo);
        DonationsTotal = $"${summary.Total:N0}";
        DonationsCount = summary.Count;
        DonationsUnacknowledged = summary.Unacknowledged;
    }

    /// <summary>
    /// Runs only when the value actually changes, so reselecting the same year does not refetch.
    /// </summary>
    partial void OnSelectedYearChanged(int value) => ReloadDues();

    partial void OnDonationsFromChanged(DateTime value) => ReloadDonations();

    partial void OnDonationsToChanged(DateTime value) => ReloadDonations();

    [RelayCommand]
    private void SetUpDues()
    {
        _finance.SetUpDuesForYear(SelectedYear, DefaultDuesAmount);
        // A year that had no dues before setup is added to the front of the year choices.
        if (!Years.Contains(SelectedYear))
        {
            Years.Insert(0, SelectedYear);
        }

        ReloadDues();
    }

    [RelayCommand]
    private void AddDonation()
    {
        // A blank draft row, edited in place and saved via the Save button.
        Donations.Insert(0, new DonationRow(_finance.CreateDonation()));
    }

    [RelayCommand]
    private void RemoveDonation(DonationRow? row)
    {
        // Null arrives when the command fires without a row parameter.
        if (row is null) { return; }
        _finance.DeleteDonation(row.Id);
        Donations.Remove(row);
        // Rebuilds the list and the donation summary from the service, so totals reflect the
        // deletion.
        ReloadDonations();
    }

    [RelayCommand]
    private void SaveDonations()
    {
        // Rows with an empty or whitespace donor name are not sent to SaveDonation.
        foreach (var row in Donations.Where(r => !string.IsNullOrWhiteSpace(r.DonorName)))
        {
            _finance.SaveDonation(row.ToDonation());
        }

        ReloadDonations();
    }
}
