/*
 * Mana pool for abilities: regenerates every second and is capped at 100 only by regeneration.
 * AbilityUse spends mana and marks the ability slot as used for its cooldown.
 */
using System.Collections;
using UnityEngine;

public class Wizard : MonoBehaviour
{
    /// <summary>
    /// Indexed by ability id; true while that ability is cooling down.
    /// </summary>
    public bool[] used;

    [Header("Optional")]
    public Spellcaster spellcaster;

    [Header("State")]
    public float mana = 100;

    /// <summary>
    /// Mana per second; SetRegeneration replaces it with 1 + value rather than adding to it.
    /// </summary>
    float regeneration = 1;

    void Start()
    {
        StartCoroutine(Regeneration());
    }

    public void AbilityUse(int id, Ability ability)
    {
        Mana(-ability.mana);
        StartCoroutine(AbilityWait(id, ability.cooldown));
    }

    IEnumerator AbilityWait(int id, float time)
    {
        used[id] = true;
        yield return new WaitForSeconds(time);
        used[id] = false;
    }

    /// <summary>
    /// No clamping here; the 100 cap is applied only in Regeneration.
    /// </summary>
    public void Mana(float value)
    {
        mana += value;
    }

    IEnumerator Regeneration()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            Mana(regeneration);
            if (mana > 100f) mana = 100f;
        }
    }

    public void SetRegeneration(float value)
    {
        regeneration = 1 + value;
    }
}
