/*
 * Defines the four states a round can be in, from unseeded to finished.
 */
using AthleticsManager.Core.Model;

namespace AthleticsManager.Data.Operations;

/// <summary>
/// Members take the values 0 to 3 in the order they are declared.
/// </summary>
public enum RoundState { NotSeeded, Seeded, InProgress, Finished }
