using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>Editable award row with an in-form member picker.</summary>
public partial class AwardRow : ObservableObject
{
    public Guid Id { get; }

    public AwardRow(Award award, IEnumerable<Member> members)
    {
        Id = award.Id;
        _title = award.Title;
        _date = award.Date;
        _category = award.Category;
        _notes = award.Notes;
        // Members holds a null "(none)" entry, hence m?.Id. An award whose MemberId matches no
        // member, Guid.Empty included, starts with Member null.
        _member = members.FirstOrDefault(m => m?.Id == award.MemberId);
    }

    [ObservableProperty] private Member? _member;
    [ObservableProperty] private string _title;
    [ObservableProperty] private DateTime _date;
    [ObservableProperty] private string _category;
    [ObservableProperty] private string _notes;

    public Award ToAward() => new()
    {
        Id = Id,
        MemberId = Member?.Id ?? Guid.Empty,
        Title = Title.Trim(),
        Date = Date,
        Category = Category?.Trim() ?? string.Empty,
        Notes = Notes.Trim(),
    };
}

/// <summary>
/// Recognition tracking plus the awards log: suggestions the command has
/// already earned, and every award presented to date.
/// </summary>
public partial class AwardsViewModel : ObservableObject
{
    private readonly IAwardsService _awards;

    public ObservableCollection<RecognitionRow> Recognition { get; } = new();
    public ObservableCollection<AwardRow> Awards { get; } = new();

    public AwardsViewModel(IAwardsService awards, IMemberService members)
    {
        _awards = awards;

        // Null is the "(none)" entry for awards that aren't tied to a member.
        Members = new ObservableCollection<Member?> { null };
        foreach (var m in members.GetMembers())
        {
            Members.Add(m);
        }

        Categories = new ObservableCollection<string>(awards.KnownCategories());
        Reload();
    }

    public ObservableCollection<Member?> Members { get; }
    public ObservableCollection<string> Categories { get; }

    private void Reload()
    {
        var recognition = _awards.BuildRecognition();
        Recognition.Clear();
        foreach (var row in recognition)
        {
            Recognition.Add(row);
        }

        Awards.Clear();
        foreach (var award in _awards.GetAwards())
        {
            // Rows take the same Members instances the picker lists, so the selected member
            // matches an item in the picker.
            Awards.Add(new AwardRow(award, Members));
        }

        AwardsPresented = Awards.Count;
        // Members with five or more years of tenure count as veterans.
        Veterans = recognition.Count(r => r.TenureYears >= 5);
        HourMilestones = recognition.Count(r => r.HoursBadge != null);
        Approaching = recognition.Count(r => r.Approaching);
    }

    [ObservableProperty] private int _awardsPresented;
    [ObservableProperty] private int _veterans;
    [ObservableProperty] private int _hourMilestones;
    [ObservableProperty] private int _approaching;

    [RelayCommand]
    private void AddAward()
    {
        // New rows go to the top and are not stored until saved. Any later Reload rebuilds Awards
        // from the service and drops unsaved rows.
        Awards.Insert(0, new AwardRow(_awards.CreateNew(), Members));
    }

    [RelayCommand]
    private void RemoveAward(AwardRow? row)
    {
        if (row == null)
        {
            return;
        }

        // The award is deleted from the service before Reload, otherwise Reload would bring the
        // row back.
        _awards.DeleteAward(row.Id);
        Awards.Remove(row);
        Reload();
    }

    [RelayCommand]
    private void SaveAwards()
    {
        // Only rows with a title are real awards, with a member or "(none)"; an untitled row is
        // a half-filled draft and is skipped rather than saved as junk.
        foreach (var row in Awards.Where(r => !string.IsNullOrWhiteSpace(r.Title)))
        {
            _awards.SaveAward(row.ToAward());
        }

        // Drafts skipped by the filter above are lost here, because Reload refills Awards from
        // stored awards only.
        Reload();
    }
}
