using UnityEngine;

/// <summary>
/// A spell's particle in the world (Barrier, Fireball): it acts on what it meets through spell
/// and ends itself with Destruction after its duration.
/// </summary>
public class SpellParticle : MonoBehaviour
{


    [Header("State")]
    public SpellInfo info;
    public SpellAction spell;


    [Header("Requirement")]
    public ParticleSystem particle;


    public virtual void Beginning(SpellInfo info, SpellAction spell, float duration)
    {
        this.info = info;
        this.spell = spell;

        Invoke("Destruction", duration);
    }


    /// <summary>
    /// Stops acting and emitting at once; the object goes when its last particles have faded, so
    /// a child started here (Fireball's explosion) still runs its course.
    /// </summary>
    protected virtual void Destruction()
    {
        CancelInvoke("Destruction");
        StopAllCoroutines();
        enabled = false;
        GetComponent<Collider>().enabled = false;

        particle.Stop();
        Destroy(gameObject, particle.startLifetime);
    }
}
