/// <summary>
/// A counter rather than a flag, so overlapping sources stack, and the effect holds while the count
/// is above 0.
/// </summary>
public class EffectState 
{
    public int stateCount;         // 현재 Effect 합연산
    public bool InEffect {         // 현재 Effect 적용중
        get {
            return stateCount > 0;
        }
    }

    /// <summary>
    /// Drops every stacked source at once.
    /// </summary>
    public void ResetState()
    {
        stateCount = 0;
    }
}
