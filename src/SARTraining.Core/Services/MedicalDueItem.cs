/*
 * Pairs a medical exam with its member's id and name.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

public record MedicalDueItem(Guid MemberId, string MemberName, MedicalExam Exam);
