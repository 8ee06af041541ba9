/*
 * Runs the same spawn, waypoint and dissolve cycle as Orc for a tougher enemy with three hit
 * points. Missing this enemy costs 150, and there is no invulnerable mode. Partial dissolves are
 * counted, and each reaches a deeper slice limit set by the remaining hp. A later teleport
 * dissolve starts further along by 0.05 per counted partial dissolve. Spawn, Update and
 * ApplyDamage drive the coroutines, which share gradualDissolve, hapticFactor and despawning.
 */
using System.Collections;
using Valve.VR.InteractionSystem;
using UnityEngine;
using UnityEngine.AI;

public class Pegator : MonoBehaviour
{
    Hand[] hands;
    GameObject scoreText;

    private NavMeshAgent navAgent;
    private Transform[] targets;
    private int destPoint = 0;

    public Material dissolveMat;
    public Material teleDissolveMat;
    private Renderer surface;
    private MaterialPropertyBlock propBlock;

    private bool despawning;

    public AudioSource dissolveSFX;
    /// <summary>
    /// Counted rather than flagged, because both the teleport start value and the Dissolve clip
    /// choice read it.
    /// </summary>
    private int dissolvedPartly = 0;
    public AudioSource pegatorSFX;

    public AudioClip[] dissolveClips = new AudioClip[2];
    public AudioClip[] pegatorClips = new AudioClip[2];

    /// <summary>
    /// Three hit points, so three body shots empty it, and any headshot, which removes 5, does so
    /// at once.
    /// </summary>
    private float hp = 3.0f;
    private float gradualDissolve = 0.025f;
    private float teleportationDissolve = 0.8f;
    private ushort hapticFactor = 100;

    private bool moving = true;

    public Logger logger;


    void Update()
    {
        //found target
        if (moving)
        {
            if (!navAgent.pathPending
                && navAgent.remainingDistance < 0.5f
                && destPoint < targets.Length)
            {
                // go to next point
                GotoNextPoint();
            }
            else if (destPoint == targets.Length
                && !despawning)
            {
                // Fires once destPoint equals the array length. TeleportationDissolve sets
                // despawning before its first yield, which keeps the 150 penalty from repeating.
                StartCoroutine(TeleportationDissolve(false));
                scoreText.SendMessage("UpdateScore", -150, SendMessageOptions.DontRequireReceiver);
                if (logger != null)
                {
                    logger.EnemiesMissed += 1;
                }
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        surface = gameObject.transform.GetChild(1).GetComponent<Renderer>();
        surface.material = teleDissolveMat;
        // Created before Spawn starts, because the coroutine's first iteration runs inside
        // StartCoroutine.
        propBlock = new MaterialPropertyBlock();

        StartCoroutine("Spawn");

        hands = FindObjectsOfType<Hand>();
        scoreText = GameObject.Find("ScoreText");
        navAgent = GetComponent<NavMeshAgent>();
        navAgent.autoBraking = false;
        if (moving)
        {
            GotoNextPoint();
        }
    }

    IEnumerator Spawn()
    {
        // Same fade-in as Orc: 0.8 down by 0.05 per frame, which takes about 16 frames, before the
        // colliders turn on.
        while (teleportationDissolve > 0.0f)
        {
            teleportationDissolve -= 0.05f;
            surface.GetPropertyBlock(propBlock);
            propBlock.SetFloat("_DissolveAmount", teleportationDissolve);
            surface.SetPropertyBlock(propBlock);
            
            yield return new WaitForEndOfFrame();
        }

        surface.material = dissolveMat;
        GetComponent<CapsuleCollider>().enabled = true;
        GetComponentInChildren<SphereCollider>().enabled = true;
    }

    void GotoNextPoint()
    {
        if (targets.Length == 0)
            return;

        navAgent.destination = targets[destPoint].position;

        destPoint++;
    }

    void ApplyDamage(DamageInfo damageInfo)
    {
        int scoreEarned = 0;
        // The projectile is removed before any scoring.
        Destroy(damageInfo.Projectile);

        if (damageInfo.Headshot)
        {
            if (logger != null)
            {
                logger.Headshots += 1;
            }

            // Earns 500 only when a headshot lands with exactly 2 hp left, that is, after one body
            // shot; otherwise it earns 250. Either way hp drops by 5, so a headshot always leads
            // to Dissolve unless the hit is Special.
            if (hp == 2.0f)
            {
                scoreEarned = 500;
            }
            else
            {
                scoreEarned = 250;
            }
            hp -= 5.0f;
        }
        else
        {
            scoreEarned = 25;
            hp -= 1.0f;
        }

        scoreText.SendMessage("UpdateScore", scoreEarned, SendMessageOptions.DontRequireReceiver);

        // Special hits skip the hp check and teleport the enemy out, after the normal score has
        // been sent.
        if (damageInfo.Special)
        {
            StartCoroutine(TeleportationDissolve(true));
            if (logger != null)
            {
                logger.EnemiesKilled += 1;
            }

            return;
        }

        if (hp <= 0.0f)
        {
            StartCoroutine("Dissolve");
            if (logger != null)
            {
                logger.EnemiesKilled += 1;
            }
        }
        else
        {
            StartCoroutine("DissolvePartly");
        }
    }

    // ------- Dissolution effects -------

    IEnumerator DissolvePartly()
    {
        hapticFactor += 100;

        // The slice target shrinks as hp falls: 0.2 at hp 2 and 0.35 at hp 1. If gradualDissolve
        // is already past it, the loop is skipped.
        float dissolveLimit = 0.5f - (0.15f * hp);

        dissolveSFX.PlayOneShot(dissolveClips[0]);
        pegatorSFX.PlayOneShot(pegatorClips[0]);

        // Grows 2.5% per frame, so going from 0.025 to 0.2 takes about 84 frames.
        while (gradualDissolve < dissolveLimit)
        {
            hapticFactor += 5;
            Util.ForEach(hands, hand => hand.TriggerHapticPulse(hapticFactor));
            gradualDissolve *= 1.025f;
            surface.GetPropertyBlock(propBlock);
            propBlock.SetFloat("_SliceAmount", gradualDissolve);
            surface.SetPropertyBlock(propBlock);

            yield return new WaitForEndOfFrame();
        }

        dissolveSFX.Stop();
        dissolvedPartly += 1;
        hapticFactor -= 100;
    }

    IEnumerator Dissolve()
    {
        despawning = true;

        // Plays the first clip if any partial dissolve happened, otherwise the second.
        if (dissolvedPartly > 0)
        {
            dissolveSFX.PlayOneShot(dissolveClips[0]);
        } 
        else
        {
            dissolveSFX.PlayOneShot(dissolveClips[1]);
        }

        pegatorSFX.PlayOneShot(pegatorClips[1]);

        // The colliders are removed before the fade so the dissolving enemy stops colliding.
        Destroy(GetComponent<CapsuleCollider>());
        Destroy(GetComponentInChildren<SphereCollider>());

        while (gradualDissolve < 0.55f)
        {
            hapticFactor += 5;
            Util.ForEach(hands, hand => hand.TriggerHapticPulse(hapticFactor));

            gradualDissolve *= 1.025f;
            surface.GetPropertyBlock(propBlock);
            propBlock.SetFloat("_SliceAmount", gradualDissolve);
            surface.SetPropertyBlock(propBlock);

            yield return new WaitForEndOfFrame();
        }

        dissolveSFX.Stop();
        GetComponentInChildren<Renderer>().enabled = false;
        // The object is destroyed only after pegatorSFX has finished.
        yield return new WaitWhile(() => pegatorSFX.isPlaying == true);
        Destroy(gameObject);
    }

    IEnumerator TeleportationDissolve(bool hit)
    {
        despawning = true;

        // Starts at 0.3 plus 0.05 per partial dissolve, for example 0.4 after two.
        teleportationDissolve = 0.3f;

        if (dissolvedPartly > 0)
        {
            teleportationDissolve += 0.05f * dissolvedPartly;
        }

        surface.material = teleDissolveMat;

        if (hit)
        {
            dissolveSFX.PlayOneShot(dissolveClips[0]);
            pegatorSFX.PlayOneShot(pegatorClips[1]);
        } 
        else
        {
            dissolveSFX.volume = 1.0f;
            dissolveSFX.PlayOneShot(dissolveClips[2]);

        }

        Destroy(GetComponent<CapsuleCollider>());
        Destroy(GetComponentInChildren<SphereCollider>());

        while (teleportationDissolve < 0.8f)
        {
            // Hit teleports grow only 1% per frame, about 99 frames from 0.3, with pulses 25
            // longer each frame. Misses grow 2% per frame, about 50 frames.
            if (hit) {
                hapticFactor += 25;
                Util.ForEach(hands, hand => hand.TriggerHapticPulse(hapticFactor));
                teleportationDissolve *= 1.01f;
            } else
                teleportationDissolve *= 1.02f;


            surface.GetPropertyBlock(propBlock);
            propBlock.SetFloat("_DissolveAmount", teleportationDissolve);
            surface.SetPropertyBlock(propBlock);

            yield return new WaitForEndOfFrame();
        }

        GetComponentInChildren<Renderer>().enabled = false;
        yield return new WaitWhile(() => pegatorSFX.isPlaying == true);
        if (!hit)
        {
            // A missed enemy also waits for the full-volume dissolve clip.
            yield return new WaitWhile(() => dissolveSFX.isPlaying == true);
        }

        Destroy(gameObject);
    }


    public Transform[] Targets
    {
        get { return targets; }
        set { targets = value; }
    }

    public bool Moving
    {
        get { return moving; }
        set { moving = value; }
    }


}
