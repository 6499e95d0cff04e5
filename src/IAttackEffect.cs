/// <summary>
/// The bonus damage of one blow (Attack.Damage).
/// </summary>
public interface IAttackEffect
{
    float AttackStart(Data data, Data target);
}

public class Attack_Null : IAttackEffect
{
    public float AttackStart(Data data, Data target)
    {
        return 0;
    }
}

/// <summary>
/// The next count blows get value more; then the attack goes back to no effect.
/// </summary>
public class Attack_Improvement_Damage : IAttackEffect
{
    private int count;
    private float value;

    public Attack_Improvement_Damage(int count, float value)
    {
        this.count = count;
        this.value = value;
    }

    public float AttackStart(Data data, Data target)
    {
        if (--count <= 0)
        {
            data.attack.AttackEffectSetNull();
        }
        return value;
    }
}
