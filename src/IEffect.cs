/// <summary>
/// An effect Environment holds on a unit: EffectAdd returns true when the effect just lasts its
/// duration, false when EffectAction is to run every 0.1 s; EffectRemove ends it.
/// </summary>
public interface IEffect
{
    bool EffectAdd(Data data, float value);
    void EffectAction(Data data, float value);
    void EffectRemove(Data data, float value);
}

public class Effect_Immortality : IEffect
{
    public bool EffectAdd(Data data, float value)
    {
        data.ImmortalityEnable();
        return true;
    }

    public void EffectAction(Data data, float value)
    {

    }

    public void EffectRemove(Data data, float value)
    {
        data.ImmortalityDisable();
    }
}
