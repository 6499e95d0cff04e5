/*
 * Scene object that runs timed world effects as coroutines on itself. These are sinking bodies
 * (with a death animation and corpse for units), status-effect particles with an apply, tick and
 * remove cycle, growing explosions, and falling trees. The static entry points go through the
 * static environment field, so it has to be assigned before they are called. CorpseInformation
 * captures a unit's contender and Unit before the death animation, so the corpse can be spawned
 * after the wait.
 */
using System.Collections;
using UnityEngine;

public class Environment : MonoBehaviour
{


    [Header("Requirement")]
    public GameObject corpse;

    public static Environment environment;

    public GameObject healthBarSprite;

    public static GameObject stump;

    public static GameObject tree;




    public static void BodyDestroy(Transform body, float height, Movement movement = null)
    {
        Transform transformSet;

        // A body with children keeps only its first child, detached, for the sinking; the parent
        // object is destroyed at once.
        if (body.childCount > 0)
        {
            transformSet = body.GetChild(0);
            transformSet.parent = null;

            Destroy(body.gameObject);
        }
        else
            transformSet = body;

        environment.StartCoroutine(
            environment.BodyDestroyCouroutine(transformSet, movement, height));
    }

    IEnumerator BodyDestroyCouroutine(Transform body, Movement movement, float height)
    {
        // With a movement, the death animation plays first and a corpse is spawned at the body's
        // pose when it ends; without one, the body just sinks.
        if (movement)
        {
            movement.animation.Play("death");
            var information = new CorpseInformation(movement.data.contender, movement.unit);

            yield return new WaitForSeconds(movement.animation["death"].length);

            Creation.CorpseNew(body, information.contender, information.unit);
        }

        var start = body.transform.position;
        var target = start;
        // The body sinks to y = -height over about one second, because czas gains deltaTime each
        // frame and is the Lerp factor.
        target.y = -height;


        float czas = 0f;

        while (czas < 1f)
        {
            czas += Time.deltaTime;
            body.position = Vector3.Lerp(start, target, czas);

            yield return new WaitForEndOfFrame();
        }

        Destroy(body.gameObject);
    }


    public void EffectAdd(IEffect effect, Data data, GameObject prefab, float duration, float value, float delay)
    {
        var gameObject = EffectInstantiate(prefab, data);
        StartCoroutine(EffectRemove(effect, data, duration, value, gameObject, delay));
    }

    GameObject EffectInstantiate(GameObject prefab, Data data)
    {
        var gameObject = Instantiate(prefab);

        gameObject.transform.SetParent(data.transform);
        // The prefab's own world position becomes the local offset from the target.
        gameObject.transform.localPosition = prefab.transform.position;

        return gameObject;
    }

    IEnumerator EffectRemove(IEffect effect, Data data, float duration, float value, GameObject gameObject, float delay)
    {
        // After a non-zero delay, the effect is dropped if the target was destroyed meanwhile; the
        // particle object was parented to the target and goes with it.
        if (delay != 0f)
        {
            yield return new WaitForSeconds(delay);

            if (!data)
                yield break;
        }


        delay = 0f;
        
        // A true result means a one-shot effect held for duration seconds; false switches to
        // calling EffectAction every 0.1 seconds.
        if (effect.EffectAdd(data, value))
            yield return new WaitForSeconds(duration);
        else
        {
            // Ticking effects stop their particle system and are destroyed 2 seconds later;
            // one-shot effects are destroyed at once.
            delay = 2f;
            // duration becomes a tick count: 3 seconds gives 30 ticks of 0.1 s, and 2.55 gives 26
            // because the loop runs while i is below 25.5.
            duration *= 10;

            for (int i = 0; i < duration; i++)
            {
                if (!data)
                    break;
                
                effect.EffectAction(data, value);
                yield return new WaitForSeconds(0.1f);
            }

            if (gameObject)
                gameObject.GetComponent<ParticleSystem>().Stop();
        }

        // EffectRemove and the cleanup only run while the target still exists.
        if (data)
        {
            Destroy(gameObject, delay);
            effect.EffectRemove(data, value);
        }
    }


    public static void Explosion(GameObject explosion, Vector3 position, float radius)
    {
        var gameObject = Instantiate(explosion, position, Quaternion.identity);

        environment.StartCoroutine(environment.ExplosionCoroutine(gameObject.transform, radius));
    }

    IEnumerator ExplosionCoroutine(Transform explosion, float radius)
    {
        float time = 0f;

        while (time < 1f)
        {
            // time rises by 1.5 per second, so the scale grows from 0 to radius in about two
            // thirds of a second.
            time += Time.deltaTime * 1.5f;
            explosion.localScale = Vector3.one * Mathf.Lerp(0f, radius, time);

            yield return new WaitForEndOfFrame();
        }

        Destroy(explosion.gameObject);
    }


    public static void TreeFall(GameObject gameObject)
    {
        environment.StartCoroutine(environment.TreeFallCoroutine(gameObject));
    }

    IEnumerator TreeFallCoroutine(GameObject gameObject)
    {
        var position = gameObject.transform.position;

        Destroy(gameObject);
        // Destroy takes effect at the end of the frame, so the same object can still be passed to
        // Main.IsVisible below.
        Instantiate(stump, position, Quaternion.Euler(-90f, 0f, 0f)).name = "x";

        if (Main.IsVisible(gameObject))
        {
            var fall = Instantiate(tree, position, Quaternion.Euler(0f, 180f, 0f)).transform.GetChild(0);

            // Each fall gets a random forward and sideways tilt rate between 0.2 and 0.8 with a
            // random sign.
            float sides = Random.Range(0.2f, 0.8f) * Main.RandomSign();
            float front = Random.Range(0.2f, 0.8f) * Main.RandomSign();

            // r grows by a fourteenth each physics step, so from 1 it passes 140 after roughly 72
            // steps. The tree sinks to about y -1 and tips by front * r degrees, for example 70
            // degrees at the end when front is 0.5.
            for (float r = 1f; r < 140f; r += r / 14f)
            {
                position.y = -r / 140f;
                fall.position = position;
                fall.localRotation = Quaternion.Euler(-90f + front * r, sides * r * 0.5f, 0f);

                yield return new WaitForFixedUpdate();
            }

            Destroy(fall.parent.gameObject);
        }
    }


    class CorpseInformation
    {
        public Contender contender;
        public Unit unit;


        public CorpseInformation(Contender contender, Unit unit)
        {
            this.contender = contender;
            this.unit = unit;
        }
    }
}
