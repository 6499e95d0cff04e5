/*
 * Runs the abilities of a contender's selected units: each handler is a private method reached
 * through SendMessage with the ability name after RemoveSpace, so handler and ability names must
 * match. For an ordered cast, WizardAvailability stores the ability and checks that some wizard in
 * the group can cast it, OrderListen hands target picking to the player, and OrderExecutive picks
 * the nearest able caster, walks it into range through the OrderWait coroutine and then calls
 * AbilityStart. The fields ability, capabilityId, source, target and communique are set before
 * each dispatch and read by the handlers. A handler reports failure by setting communique, which
 * makes AbilityStart show the text instead of calling OrderNew and AbilityUse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AbilitiesMethod : MonoBehaviour {
    public Contender contender;
    [HideInInspector]
    public Ability ability;
    int capabilityId;
    /// <summary>
    /// Caster of the ability being dispatched; every handler reads it.
    /// </summary>
    Data source;
    /// <summary>
    /// Failure text set by a handler during dispatch; cleared before each active cast.
    /// </summary>
    string communique;
    /// <summary>
    /// Last chosen target, kept between casts, so a call without a new target reuses the previous
    /// point; it is first built from Vector2.one.
    /// </summary>
    CapabilityTarget target = new CapabilityTarget(Vector2.one);

    /// <summary>
    /// Shared by all casting paths. Stores the caster, clears communique and replaces the stored
    /// target only when one is given, then invokes the handler named after the ability. An empty
    /// communique afterwards means success: the caster gets OrderNew and the wizard records the
    /// use. Otherwise the text goes to the caster's contender and AbilityUse is skipped.
    /// </summary>
    void AbilityStart(Data data, CapabilityTarget target = null) {
        source = data;
        communique = string.Empty;
        if(target != null) {
            this.target = target;
        }
        SendMessage(ability.Name.RemoveSpace());
        if(communique != string.Empty) {
            UI.Communique(communique, data.contender);
        }
        else {
            data.OrderNew();
            data.wizard.AbilityUse(capabilityId, ability);
        }
    }

    /// <summary>
    /// Remembers the active capability slot, since IsWizardAble and SpellValue index per-slot
    /// arrays with capabilityId, then lets that capability start itself with this dispatcher.
    /// </summary>
    public void Beginning(int id) {
        capabilityId = id;
        contender.capability[id].CapabilityStart(this, contender);
    }

    /// <summary>
    /// PurchaseAvailability already reports any missing resource, so this only goes on to target
    /// picking in build mode when the price was paid.
    /// </summary>
    public void ConstructionAvailability() {
        if(!contender.PurchaseAvailability(contender.construction.buildingInfo)) {
            return;
        }
        OrderListen(true);
    }

    /// <summary>
    /// Picks the producer with the shortest queue still below contender.fabricationMax. The strict
    /// comparison keeps the first of equal queues: with max 9 and queues 3, 1, 1 the second wins.
    /// Returns null when every queue is full or the group is empty.
    /// </summary>
    public Fabrication FabricationFree(List<Data> group, IProduction production) {
        int queueMax = contender.fabricationMax;
        Fabrication result = null;
        foreach(Data data in group) {
            int queue = data.fabrication.queue.Count;
            if(queue < queueMax) {
                queueMax = queue;
                result = data.fabrication;
            }
        }
        return result;
    }

    /// <summary>
    /// Chooses the able caster nearest to target.point. exception keeps the reason from the last
    /// unit checked, so if nobody can cast, that unit's reason is shown. For a unit target, self
    /// casts are rejected unless castHimself is set, and other-team targets are rejected when
    /// onlyTeam is set. An out-of-range caster is sent after the target unit or along a grid path
    /// to the point, and OrderWait casts on arrival; in range it casts at once.
    /// </summary>
    public void OrderExecutive(ArmyGroup membership, CapabilityTarget target) {
        Data data = null;
        int mana = ability.mana;
        float distanceMin = float.PositiveInfinity;
        string exception = string.Empty;
        foreach(Data source in membership.group) {
            if(IsWizardAble(mana, source.wizard, out exception)) {
                float distance = Main.Vector3Distance(target.point, source.transform.position);
                if(distance < distanceMin) {
                    distanceMin = distance;
                    data = source;
                }
            }
        }
        if(data == null) {
            UI.Communique(exception, membership.group[0].contender);
            return;
        }
        if(target.transform) {
            if(!ability.castHimself && data.transform == target.transform) {
                UI.Communique("Can't cast on himself", contender);
                return;
            }
            if(ability.onlyTeam && !Info.SameTeam(target.GetData(), contender)) {
                UI.Communique("Can't cast on enemy unit", contender);
                return;
            }
        }
        if(distanceMin > ability.AbilityRange(data)) {
            if(target.transform) {
                data.movement.FollowStart(target.transform.GetComponent<Movement>(), false);
            }
            else {
                // If no path is found the caster does not move, and OrderWait keeps polling until
                // the caster is gone or its order id changes.
                if(Info.grid.PathFind(data.transform.position, target.point)) {
                    data.movement.MovementStart(Info.grid.path, false);
                }
            }
            StartCoroutine(OrderWait(data, distanceMin, target));
        }
        else {
            AbilityStart(data, target);
        }
    }

    /// <summary>
    /// Contenders without a player component get no target prompt here.
    /// </summary>
    public void OrderListen(bool build = false) {
        if(!contender.player) {
            return;
        }
        contender.player.CapabilityStart(ability.target, build);
    }

    /// <summary>
    /// Polls once per physics step; the passed min is overwritten before the loop test, so at least
    /// one step passes before casting. Quits without casting if the caster is destroyed or its
    /// orderId changed because another order was given. A moving target is tracked by refreshing
    /// point from its transform. On arrival the caster is halted with an empty path, casts, and is
    /// unlocked.
    /// </summary>
    IEnumerator OrderWait(Data data, float min, CapabilityTarget target) {
        Vector3 point = target.point;
        uint id = data.orderId;
        float range = ability.AbilityRange(data);
        do {
            yield return new WaitForFixedUpdate();
            if(!data || data.orderId != id) {
                yield break;
            }
            if(target.transform) {
                point = target.transform.position;
            }
            min = Main.Vector3Distance(point, data.transform.position);
        }
        while(min > range);
        data.movement.MovementStart(Main.MovementPathEmpty(data.transform), true);
        AbilityStart(data, target);
        data.Unlock();
    }

    /// <summary>
    /// Stores the ability for the coming target selection and succeeds as soon as one wizard in the
    /// group is ready and has the mana. On failure the reason shown is the one from the last unit
    /// checked.
    /// </summary>
    public bool WizardAvailability(CapabilityCommon capability, ArmyGroup membership) {
        ability = (Ability)capability;
        int mana = ability.mana;
        string exception = string.Empty;
        foreach(Data data in membership.group) {
            if(IsWizardAble(mana, data.wizard, out exception)) {
                return true;
            }
        }
        UI.Communique(exception, membership.group[0].contender);
        return false;
    }

    /// <summary>
    /// Casts with the able wizard holding the most mana, without targeting. After each pass the
    /// threshold rises to that wizard's mana, truncated to int, so later units need at least as
    /// much. Example with cost 20 and mana 30, 50, 40: the first passes, then the second against
    /// 30, the third fails against 50, so the second casts; on ties the later unit wins.
    /// </summary>
    public void WizardManaMax(ArmyGroup membership) {
        Data data = null;
        int mana = ability.mana;
        string exception = string.Empty;
        foreach(Data source in membership.group) {
            if(IsWizardAble(mana, source.wizard, out exception)) {
                mana = (int)source.wizard.mana;
                data = source;
            }
        }
        if(data == null) {
            UI.Communique(exception, membership.group[0].contender);
        }
        else {
            AbilityStart(data);
        }
    }

    /// <summary>
    /// Forwards to the shared environment, tagging the effect with this ability's prefab.
    /// </summary>
    void EffectAdd(IEffect effect, Data data, float duration, float value, float delay = 0) {
        Environment.environment.EffectAdd(effect, data, ability.prefab, duration, value, delay);
    }

    /// <summary>
    /// Spawns the prefab at target.point and destroys it after its first child ParticleSystem's
    /// duration plus start lifetime, so the prefab needs a ParticleSystem in its hierarchy.
    /// </summary>
    GameObject EffectCreate() {
        GameObject result = Instantiate(ability.prefab);
        result.transform.position = target.point;
        ParticleSystem particle = result.GetComponentInChildren<ParticleSystem>();
        Destroy(result, particle.duration + particle.startLifetime);
        return result;
    }

    /// <summary>
    /// Needs a target whose transform carries Data; moves the effect to the centre of that unit's
    /// collider bounds.
    /// </summary>
    Data EffectEditPosition(GameObject gameObject) {
        Data data = target.transform.GetComponent<Data>();
        gameObject.transform.position = data.collider.bounds.center;
        return data;
    }

    /// <summary>
    /// Returns the real team match, but sets communique when it differs from the wanted answer,
    /// which makes AbilityStart treat the cast as failed.
    /// </summary>
    bool SameTeam(Data data, bool willed) {
        bool result = Info.SameTeam(data, source);
        if(result != willed) {
            communique = "Wrong team";
        }
        return result;
    }

    /// <summary>
    /// The prefab must carry an ISpellEffect; it receives target, caster and spell value before
    /// being moved to target.point.
    /// </summary>
    GameObject SpellCreate() {
        GameObject result = Instantiate(ability.prefab);
        result.GetComponent<ISpellEffect>().SpellBeginning(target, source, SpellValue());
        result.transform.position = target.point;
        return result;
    }

    /// <summary>
    /// Base value plus the caster's level in this capability slot times the spell's level bonus;
    /// the ability must be a Spell. Example: value 10, level 2, bonus 5 gives 20.
    /// </summary>
    float SpellValue() {
        return ability.value + source.wizard.spellcaster.heroStat.spellLevel[capabilityId] * ((Spell)ability).levelBonus;
    }

    void HeavenlyJustice() {
        source.attack.AttackEffectSet(new Attack_Improvement_Damage((int)ability.duration, SpellValue()));
    }

    /// <summary>
    /// Raises the contender's own corpses within range of the caster, in list order, up to
    /// (int)SpellValue of them: 5 corpses with a value of 3.7 raise 3. Each corpse gets its own
    /// effect by moving target.point onto it first, so the stored target ends at the last corpse.
    /// </summary>
    void Resurrection() {
        List<Corpse> corpse = Main.CorpseOwnInRange(source.contender, source.transform.position, ability.range);
        int count = corpse.Count;
        if(count == 0) {
            communique = "Lack of ally dead bodies";
            return;
        }
        int limit = (int)SpellValue();
        if(count > limit) {
            count = limit;
        }
        for(int i = 0; i < count; i++) {
            Corpse corpseSource = corpse[i];
            corpseSource.Resurrection();
            target.point = corpseSource.transform.position;
            EffectCreate();
        }
    }

    void Heal(Data data, float value) {
        data.HealthState(value);
    }

    /// <summary>
    /// Heals each unit ArmyUnitInRange finds for the caster's Main.Team around the target point,
    /// using the flat ability value rather than SpellValue.
    /// </summary>
    void HealGroup() {
        EffectCreate();
        List<Data> group = Main.ArmyUnitInRange(new Main.Team(source.contender), target.point, ability.range);
        foreach(Data data in group) {
            Heal(data, ability.value);
        }
    }

    /// <summary>
    /// The effect is created before the team check, so a wrong-team target still shows it, while
    /// SameTeam's communique makes the cast fail.
    /// </summary>
    void PurifiedLight() {
        Data data = EffectEditPosition(EffectCreate());
        if(SameTeam(data, true)) {
            Heal(data, SpellValue());
        }
    }

    void Blizzard() {
        SpellCreate();
    }

    //Passive ability
    public void ActivePassive(Ability ability, Data data, int id) {
        // Applies a passive ability without target, cooldown or mana checks. DontRequireReceiver
        // lets abilities that have no handler here pass quietly, and no communique check follows.
        this.ability = ability;
        capabilityId = id;
        source = data;
        SendMessage(ability.Name.RemoveSpace(), SendMessageOptions.DontRequireReceiver);
    }

    void PowerOfKnowlegde() {
        source.wizard.SetRegeneration(SpellValue());
    }

    /// <summary>
    /// Schedules the method named name plus End after the ability duration, for example
    /// DarkFlamesEnd.
    /// </summary>
    void ReinforcementDisable(string name) {
        Invoke(name + "End", ability.duration);
    }

    /// <summary>
    /// Turns the caster's additional effect on until DarkFlamesEnd runs; meanwhile DarkFlamesEffect
    /// recolors spell particles and the bonus terms in BlueFireball, PurifyingFire and
    /// WallOfColdFire read it.
    /// </summary>
    void DarkFlames() {
        source.GetSpellcaster().additionalEffect = true;
        ReinforcementDisable("DarkFlames");
    }

    /// <summary>
    /// Recolors only while the caster's additional effect is on.
    /// </summary>
    void DarkFlamesEffect(ParticleSystem particle) {
        if(!source.GetSpellcaster().HavingAdditionalEffect()) {
            return;
        }
        particle.startColor = new Color32(240, 0, 255, 255);
    }

    void DarkFlamesEnd() {
        source.GetSpellcaster().additionalEffect = false;
    }

    /// <summary>
    /// Gives each unit of this contender's team within 8 of the caster immortality, with SpellValue
    /// as duration and a delay of 3.292.
    /// </summary>
    void DivineProtection() {
        foreach(Data data in Main.ArmyUnitInRange(new Main.Team(contender), source.Position(), 8)) {
            EffectAdd(new Effect_Immortality(), data, SpellValue(), 0, 3.292f);
        }
    }

    void HolyShield() {
        EffectAdd(new Effect_Immortality(), source, SpellValue(), 0, 0);
    }

    /// <summary>
    /// Spawns the prefab at position and starts its SpellParticle with the spell action, a
    /// SpellInfo of data and SpellValue, and the ability duration; the overload below also sets its
    /// rotation.
    /// </summary>
    SpellParticle SpellParticleCreate(SpellAction spell, Data data, Vector3 position) {
        GameObject gameObject = Instantiate(ability.prefab);
        Transform transform = gameObject.transform;
        transform.position = position;
        SpellParticle result = gameObject.GetComponent<SpellParticle>();
        result.Beginning(new SpellInfo(data, SpellValue()), spell, ability.duration);
        return result;
    }

    SpellParticle SpellParticleCreate(SpellAction spell, Data data, Vector3 position, Quaternion rotation) {
        SpellParticle result = SpellParticleCreate(spell, data, position);
        result.transform.rotation = rotation;
        return result;
    }

    /// <summary>
    /// The prefab's SpellParticle must be a Fireball; it starts at the caster facing the target,
    /// and its explosion flag follows the additional effect.
    /// </summary>
    void BlueFireball() {
        SpellParticle result = SpellParticleCreate(new Spell_Damage(), source, source.Position(), LookAtTarget());
        ((Fireball)result).explosion = SpellcasterBonus();
        DarkFlamesEffect(result.particle);
    }

    /// <summary>
    /// Centered on the target unit, which must carry Data; the bonus term is SpellcasterBonusInt
    /// times 0.2.
    /// </summary>
    void PurifyingFire() {
        Data data = target.GetData();
        DarkFlamesEffect(SpellParticleCreate(
            new Spell_Damage_Time_Bonus(new Spell_Heal_Time(), SpellcasterBonusInt() * 0.2f),
            data,
            data.Position()).particle);
    }

    /// <summary>
    /// Placed at the target point facing along the caster-to-target direction; the first argument
    /// scales SpellValue by SpellcasterBonusInt.
    /// </summary>
    void WallOfColdFire() {
        float value = SpellValue();
        DarkFlamesEffect(SpellParticleCreate(
            new Spell_Movement_Attack(value * SpellcasterBonusInt(), value),
            source,
            target.point,
            LookAtTarget()).particle);
    }

    /// <summary>
    /// Creates the race unit whose name equals the ability name at the target point and schedules
    /// its Death after ability.duration; SummonUnit gives null when no race unit matches.
    /// </summary>
    Data Summon() {
        Data data = Creation.UnitNew(SummonUnit(), contender, target.point);
        data.Invoke("Death", ability.duration);
        return data;
    }

    Data Summon(Data data) {
        data.attack.Upgrade(SpellValue());
        return data;
    }

    Unit SummonUnit() {
        foreach(Unit unit in contender.race.unit) {
            if(unit.Name == ability.Name) {
                return unit;
            }
        }
        return null;
    }

    void WaterElemental() {
        Summon(Summon());
    }

    /// <summary>
    /// Sets armor to 12 per level on every upgrade entry, replacing earlier values: level 2 gives
    /// 24.
    /// </summary>
    void Armor(int id) {
        foreach(Upgrade upgrade in contender.upgrade) {
            upgrade.armor = id * 12;
        }
    }
    void ArmorLv1() {
        Armor(1);
    }
    void ArmorLv2() {
        Armor(2);
    }
    void ArmorLv3() {
        Armor(3);
    }

    /// <summary>
    /// Each call adds 14% of each entry's base statistic damage, so three calls add 42% in all.
    /// </summary>
    void Damage(int id) {
        foreach(Upgrade upgrade in contender.upgrade) {
            upgrade.damage += upgrade.statistic.damage * 0.14f;
        }
    }
    void DamageLv1() {
        Damage(1);
    }
    void DamageLv2() {
        Damage(2);
    }
    void DamageLv3() {
        Damage(3);
    }

    /// <summary>
    /// Raises the gatherer's collecting level and reports it to the AI economy through
    /// ResourceCollectStatusChange.
    /// </summary>
    void GoldExtraction(Data data) {
        data.collecting.level++;
        data.contender.ResourceCollectStatusChange(1, 1, 1);
    }

    /// <summary>
    /// Cooldown is checked before mana, so a used ability reports not ready even when mana is also
    /// short; text is empty only on success.
    /// </summary>
    bool IsWizardAble(int value, Wizard wizard, out string text) {
        if(wizard.used[capabilityId]) {
            text = "Ability isn't ready";
        }
        else if(value > wizard.mana) {
            text = "Not enough mana";
        }
        else {
            text = string.Empty;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rotation facing from the caster to the target, computed after RemoveY on both points.
    /// </summary>
    Quaternion LookAtTarget() {
        return Quaternion.LookRotation(target.point.RemoveY() - source.Position().RemoveY());
    }

    bool SpellcasterBonus() {
        return source.GetSpellcaster().HavingAdditionalEffect();
    }

    int SpellcasterBonusInt() {
        return source.GetSpellcaster().HavingAdditionalEffect().ToInt();
    }
}
