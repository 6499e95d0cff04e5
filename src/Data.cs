/*
 * Holds the runtime state shared by units and buildings: owner, statistics, health and links to
 * optional components. Health applies armor, clamps to HealthMax, destroys the object at zero and
 * may alarm nearby allies. Destruction runs the statistic's End teardown, then leaves a corpse or
 * removes the object. Order ids with Lock and Unlock let callers interrupt and resume the unit.
 * Immortality is reference-counted.
 */
using UnityEngine;

public class Data : MonoBehaviour
{
    [Header("State")]
    public float health;
    public bool immortality;

    [Header("Actual values")]
    public Contender contender;
    public Transform healthBar;
    /// <summary>
    /// Incremented by OrderNew for each new order; Lock returns the id the next order will get.
    /// </summary>
    public uint orderId;
    public StatisticCommon statistic;
    /// <summary>
    /// Cleared by BuildingStart. While set, destruction leaves no corpse and building bookkeeping
    /// is skipped.
    /// </summary>
    public bool undetectable;
    public Upgrade upgrade;

    [Header("Optional")]
    public Attack attack;
    public Collecting collecting;
    public Fabrication fabrication;
    public Movement movement;
    public Wizard wizard;

    [Header("Requirement")]
    public Collider collider;
    
    [HideInInspector]
    public bool alarmBlock;
    [HideInInspector]
    public bool destruction;
    /// <summary>
    /// Set by Attack.Upgrade; counted in HealthMax.
    /// </summary>
    [HideInInspector]
    public int additionalHealth;
    [HideInInspector]
    public GameObject selectionSprite;
    [HideInInspector]
    public SpriteRenderer healthBarSprite;

    /// <summary>
    /// Counts active immortality grants, so overlapping sources each need their own disable.
    /// </summary>
    int immortalityAmount;
    
    /// <summary>
    /// Upgrade is looked up through the contender parameter because the field is only assigned
    /// afterwards. Attack is initialized only for priority statistics.
    /// </summary>
    public void Beginning(Contender contender, StatisticCommon statistic)
    {
        if(statistic.priority)
        {
            attack.Beginning(statistic);
        }
        upgrade = contender.upgrade[statistic.groupId];
        this.contender = contender;
        this.statistic = statistic;
    }

    public int Armor()
    {
        int solo = statistic.armor;
        int upgrade = this.upgrade.armor;
        return solo + upgrade;
    }
    
    public void Death()
    {
        Destruction();
    }

    public void Destruction()
    {
        DestructionCommon();
        if (!undetectable) Environment.BodyDestroy(transform, statistic.CorpseSize(this), movement);
        else Destroy(gameObject);
    }

    /// <summary>
    /// destruction is set first, so Health ignores later hits.
    /// </summary>
    void DestructionCommon()
    {
        destruction = true;
        statistic.End(this);
        Destroy(healthBar.gameObject);
        contender.ArmyGroupDeselect(this);
        contender.ResourcesUpdate();
    }

    public void DestructionImmediately()
    {
        DestructionCommon();
        Destroy(gameObject);
    }

    /// <summary>
    /// Armor reduces non-magic damage by armor/(armor+100): armor 20 gives 20/120, so hits are
    /// multiplied by about 0.83, and armor 100 halves them. Immortality blocks only negative
    /// values, so healing still applies.
    /// </summary>
    public void Health(Data source, float value, bool magic = true)
    {
        if(immortality && value < 0 || destruction) return;

        if (!magic)
        {
            int armor = Armor();
            value *= 1 - (float)armor / (armor + 100);
        }
        HealthState(value);
        // The killer's heroes nearby gain experience.
        if (destruction && source) source.contender.HeroExp(this);

        // Alarms only when the unit is idle, the source is known, and no alarm was raised in the
        // last 10 s.
        if (!alarmBlock && IsHelpless() && source) Alarm(source);
    }

    /// <summary>
    /// Adds value unclamped, destroys at 0 or below, caps at the maximum, then redraws the bar.
    /// </summary>
    public void HealthState(float value)
    {
        health += value;

        int healthMax = HealthMax();
        if(health <= 0)
        {
            Destruction();
        }
        else if(health >= healthMax)
        {
            health = healthMax;
        }
        HealthBar(healthMax);
    }

    /// <summary>
    /// 50 of 100 health gives half width and a colour midway from red to green.
    /// </summary>
    void HealthBar(int healthMax)
    {
        float healthNormalize = health / healthMax;
        healthBarSprite.color = Color.Lerp(new Color(0.8f, 0, 0), new Color(0, 0.8f, 0), healthNormalize);
        healthBarSprite.transform.localScale = new Vector2(healthNormalize, 1);
    }
    public int HealthMax()
    {
        int solo = statistic.health;
        int upgrade = this.upgrade.health;
        int valueMax = solo + upgrade + additionalHealth;
        return valueMax;
    }

    /// <summary>
    /// Two enables followed by one disable leave the object immortal; it becomes mortal only when
    /// the count returns to zero.
    /// </summary>
    public void ImmortalityDisable()
    {
        immortality = (--immortalityAmount) != 0;
    }

    public void ImmortalityEnable()
    {
        immortality = true;
        ++immortalityAmount;
    }

    void Alarm(Data source)
    {
        AlarmBlock();

        Main.UnitAlarm(contender, transform.position, source.transform.position, 10f);
    }

    void AlarmBlock()
    {
        alarmBlock = true;
        Invoke("AlarmUnblock", 10f);
    }

    void AlarmUnblock()
    {
        alarmBlock = false;
    }

    bool IsHelpless()
    {
        return !movement || movement.IsFree();
    }

    public uint GetNextOrder()
    {
        return orderId + 1;
    }

    /// <summary>
    /// Stops either the movement or the attack, but not both; AttackBreak(true) keeps attack
    /// flagged. Movement and attack must exist.
    /// </summary>
    public uint Lock()
    {
        if (movement.move)
        {
            movement.MovementEnd();
        }
        else if (attack.attack)
        {
            attack.AttackBreak(true);
        }
        return GetNextOrder();
    }

    public void OrderNew()
    {
        ++orderId;
    }

    /// <summary>
    /// Resumes auto-targeting only if the unit is not under a non-attack move.
    /// </summary>
    public void Unlock()
    {
        if (movement.attackPriority)
        {
            attack.AttackPreparing();
        }
    }

    /// <summary>
    /// id counts every entry, passive or not, so it matches the ability's index in the array.
    /// </summary>
    public void ActivePassive(Ability[] ability)
    {
        int id = 0;
        foreach (Ability ability2 in ability)
        {
            if (ability2.passive) contender.abilitiesMethod.ActivePassive(ability2, this, id);
            ++id;
        }
    }

    /// <summary>
    /// Counts a finished building: it adds food capacity, informs the AI and adds its name to the
    /// completed list.
    /// </summary>
    public void BuildingStart()
    {
        undetectable = false;

        Building building = GetBuilding();
        
        contender.FoodLimit(building.foodProduction);
        contender.BuildingAIEnd(building, this);
        contender.complited.Add(building.Name);

        if (collecting)
        {
            collecting.ResourceSet(building);
        }
    }

    /// <summary>
    /// The cast is valid only when statistic is a Building.
    /// </summary>
    public Building GetBuilding()
    {
        return (Building)statistic;
    }

    public Transform GetModel()
    {
        return transform.GetChild(0);
    }

    public Spellcaster GetSpellcaster()
    {
        return wizard.spellcaster;
    }

    public Vector3 Position()
    {
        return transform.position;
    }
}
