/*
 * Hero component. Beginning either rebinds an existing hero entry through Reborn or registers a
 * new hero and starts healing. The queries read the bound hero entry.
 */
using System.Collections;
using UnityEngine;

public class Spellcaster : MonoBehaviour
{
    [Header("State")]
    public bool additionalEffect;
    public int heroId;
    public HeroStat heroStat;

    [Header("Requirement")]
    public Data data;

    public void Beginning()
    {
        // Found means the hero was produced again; Reborn takes over, and regeneration is not
        // started here.
        int index = data.contender.heroStat.FindIndex(o => o.hero == data.statistic);

        if (index >= 0)
        {
            data.contender.heroStat[index].Reborn(this);
            return;
        }
        data.contender.HeroAdd(this);
        StartCoroutine(Regeneration());
    }

    IEnumerator Regeneration()
    {
        while (true)
        {
            yield return new WaitForSeconds(5f);
            // With max health 500 this heals 10 every 5 s; HealthState clamps at the maximum.
            data.HealthState(data.HealthMax() * 0.02f);
        }
    }

    public bool HavingAdditionalEffect()
    {
        return additionalEffect;
    }

    public bool HavingUnusedPoints()
    {
        return heroStat.unused > 0;
    }

    public bool IsSpellUnlocked(int id)
    {
        // A level above zero means the spell is unlocked; id indexes spellLevel.
        return heroStat.spellLevel[id] > 0;
    }
}
