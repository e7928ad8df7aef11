/// <summary>
/// Keeps one EffectState per EffectStateType index, all created up front, so indexing by any type
/// below Count returns a counter. EffectStateReset zeroes every counter at once.
/// </summary>
public class EffectStateList
{
    EffectState[] states; // 상태이상 리스트

    public EffectStateList()
    {
        states = new EffectState[EffectStateType.Count];
        for (int i = 0; i < EffectStateType.Count; i++)
        {
            states[i] = new EffectState();
        }
    }

    public EffectState this[int index]
    {
        get
        {
            return states[index];
        }
        private set
        {
            states[index] = value;
        }
    }
    public void EffectStateReset()
    {
        for (int i = 0; i < states.Length; i++)
        {
            states[i].ResetState();
        }
    }
}
