/*
 * Immutable record that bundles pass and recovery salts with their wrapped values.
 */
namespace SARTraining.Core.Services;

public record PhiConfig(string SaltPass, string SaltRecovery, string WrappedByPass, string WrappedByRecovery);
