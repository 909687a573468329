using System.ComponentModel.DataAnnotations;

namespace SARTraining.Core.Models;

/// <summary>Shared validation for stored contact/address FORMAT — one validator so member editors and any
/// imported field packet all grade a number the same way.</summary>
public static class ContactFormat
{
    /// <summary>Loose on PUNCTUATION, strict on SHAPE — a US/Canada phone (10 digits, optional leading 1
    /// country code) with spaces, dashes, dots or parentheses as separators.  A single leading <c>+</c> also
    /// passes.  Any other character, a 7-digit or a 12-digit run stays invalid.</summary>
    public static bool IsValidPhone(string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return true; // optional fields: blank is valid, "required" is the [Required] lint's job
        var t = value.Trim();
        // Only one leading + is stripped. A second + stays in the body and fails the character
        // check.
        var body = t.StartsWith("+") ? t[1..] : t;
        // This is a whitelist of digits and separators, so letters such as an extension, or a +
        // anywhere but the front, reject the value.
        if (body.Any(c => c != ' ' && c != '-' && c != '.' && c != '(' && c != ')' && (c < '0' || c > '9')))
            return false;
        var digits = new string(body.Where(char.IsAsciiDigit).ToArray());
        // Digits are counted regardless of grouping: "1 (555) 123-4567" has 11 digits starting
        // with 1 and passes, while "555-1234" has 7 and fails.
        return digits.Length == 10 || (digits.Length == 11 && digits[0] == '1');
    }

    /// <summary>Any valid phone, rendered <c>(555) 123-4567</c> (empty if it won't read as a 10-digit NANP
    /// number).</summary>
    public static string FormatPhone(string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return string.Empty;
        // Unlike IsValidPhone, there is no character check here; anything not a digit is dropped,
        // so "1-555-123-4567" becomes "(555) 123-4567".
        var digits = new string(value.Where(char.IsAsciiDigit).ToArray());
        if (digits.Length == 11 && digits[0] == '1') digits = digits[1..];
        return digits.Length == 10
            ? $"({digits[..3]}) {digits[3..6]}-{digits[6..]}"
            : string.Empty;
    }

    /// <summary>The stored form of a phone entry: a valid number as <c>(555) 123-4567</c>; anything else
    /// only trimmed, so the validator still sees (and reports) what was typed.</summary>
    public static string NormalizePhone(string? value)
    {
        var t = value?.Trim() ?? string.Empty;
        return IsValidPhone(t) && FormatPhone(t) is { Length: > 0 } formatted ? formatted : t;
    }

    /// <summary>Two-letter postal codes of the US states and DC, for address pickers.</summary>
    public static IReadOnlyList<string> UsStates { get; } =
    [
        "AL", "AK", "AZ", "AR", "CA", "CO", "CT", "DE", "DC", "FL", "GA", "HI", "ID", "IL", "IN", "IA", "KS",
        "KY", "LA", "ME", "MD", "MA", "MI", "MN", "MS", "MO", "MT", "NE", "NV", "NH", "NJ", "NM", "NY", "NC",
        "ND", "OH", "OK", "OR", "PA", "RI", "SC", "SD", "TN", "TX", "UT", "VT", "VA", "WA", "WV", "WI", "WY"
    ];

    /// <summary>5-digit US ZIP, optionally <c>-</c> plus a 4-digit ZIP+4.</summary>
    public static bool IsValidPostalCode(string? value) =>
        string.IsNullOrWhiteSpace(value) || System.Text.RegularExpressions.Regex.IsMatch(value.Trim(), @"^\d{5}(-\d{4})?$");

    /// <summary>Blank, or one <c>@</c> that is neither first nor last (the rule EmailAddressAttribute
    /// applies, which however refuses a blank).</summary>
    public static bool IsValidEmail(string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return true;
        var at = value.IndexOf('@');
        return at > 0 && at < value.Length - 1 && at == value.LastIndexOf('@');
    }

    /// <summary>A bare domain OR a full URL, no scheme required — VALIDATION only.</summary>
    public static bool IsValidWebsite(string? value) =>
        string.IsNullOrWhiteSpace(value) || System.Text.RegularExpressions.Regex.IsMatch(value.Trim(), @"^(https?://)?[A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?)+(/.*)?$");
}

/// <summary>Data Annotation for US/Canada phone validation</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class PhoneNumberAttribute : ValidationAttribute
{
    public PhoneNumberAttribute() : base("Enter a valid phone number, e.g. (555) 123-4567.") { }
    /// <summary>
    /// Null and any non-string value pass; only strings reach the format check.
    /// </summary>
    public override bool IsValid(object? value) =>
        value is not string s || ContactFormat.IsValidPhone(s);
}

/// <summary>Data Annotation for US ZIP validation</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class PostalCodeAttribute : ValidationAttribute
{
    public PostalCodeAttribute() : base("Enter a 5-digit ZIP or ZIP+4, e.g. 40475 or 40475-1234.") { }
    /// <summary>
    /// Same pass-through for null and non-strings as PhoneNumberAttribute.
    /// </summary>
    public override bool IsValid(object? value) =>
        value is not string s || ContactFormat.IsValidPostalCode(s);
}

/// <summary>Data Annotation for an optional e-mail address</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class OptionalEmailAttribute : ValidationAttribute
{
    public OptionalEmailAttribute() : base("Enter a valid email address, e.g. name@example.com.") { }
    public override bool IsValid(object? value) =>
        value is not string s || ContactFormat.IsValidEmail(s);
}

/// <summary>Data Annotation for domain/URL validation, scheme optional</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class WebUrlAttribute : ValidationAttribute
{
    public WebUrlAttribute() : base("Enter a valid web address, e.g. example.org or https://example.org.") { }
    public override bool IsValid(object? value) =>
        value is not string s || ContactFormat.IsValidWebsite(s);
}
