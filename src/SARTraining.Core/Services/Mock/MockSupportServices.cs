/*
 * Four thin read services over the shared store. Each takes the store in its constructor and
 * returns a newly built list sorted for display, except UnreadCount, which returns a count.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services.Mock;

public class MockCertificationService : ICertificationService
{
    private MockDataStore _store;

    public MockCertificationService(MockDataStore store)
    {
        _store = store;
    }

    /// <summary>
    /// Sorted by expiry, soonest first.
    /// </summary>
    public IReadOnlyList<Certification> GetCertifications(Guid userId) =>
        _store.Certifications.OrderBy(c => c.ExpiresOn).ToList();
}

public class MockResourceService : IResourceService
{
    private MockDataStore _store;

    public MockResourceService(MockDataStore store)
    {
        _store = store;
    }

    /// <summary>
    /// Most recently updated resources come first.
    /// </summary>
    public IReadOnlyList<ResourceItem> GetResources() =>
        _store.Resources.OrderByDescending(r => r.UpdatedOn).ToList();
}

public class MockAchievementService : IAchievementService
{
    private MockDataStore _store;

    public MockAchievementService(MockDataStore store)
    {
        _store = store;
    }

    public IReadOnlyList<Achievement> GetAchievements(Guid userId) =>
        _store.Achievements.OrderByDescending(a => a.EarnedOn).ToList();
}

public class MockNotificationService : INotificationService
{
    private MockDataStore _store;

    public MockNotificationService(MockDataStore store)
    {
        _store = store;
    }

    public IReadOnlyList<NotificationItem> GetNotifications(Guid userId) =>
        _store.Notifications.OrderByDescending(n => n.CreatedAt).ToList();

    /// <summary>
    /// Counts every stored notification whose IsRead is false.
    /// </summary>
    public int UnreadCount(Guid userId) => _store.Notifications.Count(n => !n.IsRead);
}
