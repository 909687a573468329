using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Notifications for a user: broadcasts everyone sees plus the ones addressed
/// to this user.
/// </summary>
public interface INotificationService
{
    /// <summary>
    /// Returns broadcasts together with the notifications addressed to userId.
    /// </summary>
    IReadOnlyList<NotificationItem> GetNotifications(Guid userId);
    /// <summary>
    /// Counts unread notifications among the same set GetNotifications returns.
    /// </summary>
    int UnreadCount(Guid userId);
}
