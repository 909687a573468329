/*
 * Exposes a single member that returns the current user as a non-nullable User.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

public interface IUserService
{
    User GetCurrentUser();
}
