namespace OffroadSurvival
{
/// <summary>
/// Only the first three members are numbered; Suspender through Break continue as 3 to 6.
/// </summary>
public enum CarModType
{
    /// car body
    Body = 0,
    /// doors
    Doors = 1,
    /// Mechanical engine
    Engine = 2,
    /// Suspension brackets
    Suspender,
    /// Transmission
    Gearbox,
    /// Exhaust pipe
    Exhaust,
    /// brakes
    Break
}
}
