/*
 * Reads the current user's level, XP and streak, along with the achievement list, once in the
 * constructor and exposes them for binding.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>The learner's achievements, newest first, with their level, XP and streak.</summary>
public class AchievementsViewModel : ObservableObject
{
    public AchievementsViewModel(IAchievementService achievements, IUserService users)
    {
        var user = users.GetCurrentUser();
        Level = user.Level;
        ExperiencePoints = user.ExperiencePoints;
        StreakDays = user.StreakDays;
        Achievements = new ObservableCollection<Achievement>(achievements.GetAchievements(user.Id));
    }

    public int Level { get; }
    public int ExperiencePoints { get; }
    public int StreakDays { get; }
    public ObservableCollection<Achievement> Achievements { get; }
    /// <summary>
    /// True when the user has no achievements; it reads the collection, which is filled only in the
    /// constructor.
    /// </summary>
    public bool HasNone => Achievements.Count == 0;
}
