/*
 * Status codes that host calls return and that Exception carries. OK is zero, so Interop.Check
 * lets a zero status pass and raises any other.
 */
namespace Solvania.Renvevel.Runtime;

public enum ErrorStatus
{
    OK = 0,
    NotImplementedYet = 1,
    InvalidInput = 2,
    IsReading = 3,
    LockViolation = 4,
    InvalidDocument = 5,
    UserBreak = 180,
}
