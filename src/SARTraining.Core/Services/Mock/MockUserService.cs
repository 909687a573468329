using SARTraining.Core.Models;

namespace SARTraining.Core.Services.Mock;

/// <summary>
/// Mock implementation of IUserService that returns the data store's current user.
/// </summary>
public class MockUserService(MockDataStore store) : IUserService
{
    /// <summary>
    /// Always the store's single user; the same instance is returned on every call.
    /// </summary>
    public User GetCurrentUser() => store.CurrentUser;
}
