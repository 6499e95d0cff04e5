/// <summary>
/// What a spell particle does to a unit: ActionStart when it meets the unit, Action every tick
/// while the unit stays in it, ActionEnd when the unit leaves or the particle ends.
/// </summary>
public abstract class SpellAction
{
    public virtual void Action(Data data, SpellInfo info)
    {

    }

    public virtual void ActionStart(Data data, SpellInfo info)
    {

    }

    public virtual void ActionEnd(Data data, SpellInfo info)
    {

    }
}

// The caster (or the unit the spell was cast on) and the spell's value.
public class SpellInfo
{
    public Data data;
    public Contender contender;
    public float value;

    public SpellInfo(Data data, float value)
    {
        this.data = data;
        contender = data.contender;
        this.value = value;
    }
}

// Magic damage of value, dealt by info.data.
public class Spell_Damage : SpellAction
{
    public override void ActionStart(Data data, SpellInfo info)
    {
        data.Health(info.data, -info.value);
    }
}

// Heals value every tick.
public class Spell_Heal_Time : SpellAction
{
    public override void Action(Data data, SpellInfo info)
    {
        data.HealthState(info.value);
    }
}

/// <summary>
/// Magic damage of value every tick, and the bonus action given a bonus share of it on
/// info.data (the unit the spell was cast on).
/// </summary>
public class Spell_Damage_Time_Bonus : SpellAction
{
    private SpellAction bonus;
    private float bonusValue;

    public Spell_Damage_Time_Bonus(SpellAction bonus, float bonusValue)
    {
        this.bonus = bonus;
        this.bonusValue = bonusValue;
    }

    public override void Action(Data data, SpellInfo info)
    {
        data.Health(info.data, -info.value);

        if (info.data) bonus.Action(info.data, new SpellInfo(info.data, info.value * bonusValue));
    }
}

// Slows a unit's movement and attack by the given shares while it stays in the particle.
public class Spell_Movement_Attack : SpellAction
{
    private float movement;
    private float attack;

    public Spell_Movement_Attack(float movement, float attack)
    {
        this.movement = movement;
        this.attack = attack;
    }

    public override void ActionStart(Data data, SpellInfo info)
    {
        data.movement.SpeedChangeEnable(movement);
        data.attack.SpeedChangeEnable(attack);
    }

    public override void ActionEnd(Data data, SpellInfo info)
    {
        data.movement.SpeedChangeDisable(movement);
        data.attack.SpeedChangeDisable(attack);
    }
}
