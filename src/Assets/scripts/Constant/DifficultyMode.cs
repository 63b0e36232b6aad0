/// <summary>
/// Difficulty modes numbered from 0, with Max last at value 4.
/// </summary>
public enum DifficultyMode {
    Normal,
    Easy,
    Hard,
    Extra,
    Max,
}
