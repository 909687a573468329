/*
 * Report time buckets: month, quarter or year; Month is default.
 */
namespace SARTraining.Core.Models;

public enum ReportGrouping
{
    Month,
    Quarter,
    Year
}
