// A spell's prefab that runs itself once cast (Blizzard).
public interface ISpellEffect
{
    void SpellBeginning(CapabilityTarget target, Data source, float damage);
}
