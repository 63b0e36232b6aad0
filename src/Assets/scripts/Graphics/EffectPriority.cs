/// <summary>
/// Effect priority levels, with FIX at -1, below LOW at 0.
/// </summary>
public enum EffectPriority
{
    FIX = -1,
    LOW = 0,
}
