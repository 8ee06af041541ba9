/*
 * Drives one enemy from a fade-in spawn, along a list of NavMesh waypoints, to one of three
 * dissolve-out endings. Start fades the teleport shader in, and Update then hands out waypoints
 * one at a time. Once all of them have been handed out, the orc teleports away and the score
 * drops. ApplyDamage scores each hit and picks a partial dissolve, a full dissolve or, for special
 * hits, a teleport dissolve. The coroutines share gradualDissolve, hapticFactor and despawning, so
 * an earlier partial dissolve changes how a later full or teleport effect starts.
 */
using System.Collections;
using Valve.VR.InteractionSystem;
using UnityEngine;
using UnityEngine.AI;

public class Orc : MonoBehaviour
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
    private bool dissolvedPartly = false;
    public AudioSource orcSFX;

    public AudioClip[] dissolveClips = new AudioClip[2];
    public AudioClip[] orcClips = new AudioClip[2];

    /// <summary>
    /// Two hit points, so either two body shots or one headshot empty it.
    /// </summary>
    private float hp = 2.0f;
    private float gradualDissolve = 0.025f;
    private float teleportationDissolve = 0.8f;
    private bool moving = true;

    /// <summary>
    /// Pulse length sent to every Hand. The effects raise it each frame and take back only their
    /// fixed 100, so pulses grow longer with every hit.
    /// </summary>
    private ushort hapticFactor = 100;

    public Logger logger;
    private bool invulnerable;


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
                // This branch runs as soon as destPoint reaches the array length, which with an
                // empty targets array is the first Update. TeleportationDissolve sets despawning
                // before its first yield, so the penalty below is applied once.
                StartCoroutine(TeleportationDissolve(false));
                if (!invulnerable)
                {
                    scoreText.SendMessage("UpdateScore", -300, SendMessageOptions.DontRequireReceiver);

                    if (logger != null)
                    {
                        logger.EnemiesMissed += 1;
                    }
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
        // StartCoroutine and already uses it.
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
        // Lowers _DissolveAmount from 0.8 by 0.05 per frame, which takes about 16 frames, then
        // swaps to the slice material and turns the colliders on.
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
        // destPoint always indexes the next waypoint not yet handed to the agent.
        if (targets.Length == 0)
            return;

        navAgent.destination = targets[destPoint].position;

        destPoint++;
    }

    void ApplyDamage(DamageInfo damageInfo)
    {
        // The projectile is removed even when the hit is ignored.
        Destroy(damageInfo.Projectile);
        if (invulnerable)
            return;

        int scoreEarned = 0;

        if (damageInfo.Headshot)
        {
            if (logger != null)
            {
                logger.Headshots += 1;
            }

            // A headshot on an undamaged orc earns 250, and one after a body shot earns 125. For
            // example, a body shot (75, hp 1) followed by a headshot (125, hp -1) totals 200 and
            // triggers Dissolve.
            if (hp == 2.0f)
            {
                scoreEarned = 250;
            }
            else
            {
                scoreEarned = 125;
            }
            hp -= 2.0f;
        } 
        else
        {
            scoreEarned = 75;
            hp--;
        }

        scoreText.SendMessage("UpdateScore", scoreEarned, SendMessageOptions.DontRequireReceiver);

        // Special hits end the orc through the teleport dissolve whatever hp remains, after the
        // normal score has been sent.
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

        // The slowdown is permanent, so each partial dissolve divides the speed by another 1.5.
        navAgent.speed /= 1.5f;

        dissolveSFX.PlayOneShot(dissolveClips[0]);
        orcSFX.PlayOneShot(orcClips[0]);

        // Grows _SliceAmount by 2.5% per frame from 0.025 to 0.1, which takes about 56 frames,
        // with each pulse 5 longer than the last.
        while (gradualDissolve < 0.1f)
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
        dissolvedPartly = true;
        hapticFactor -= 100;
    }

    IEnumerator Dissolve()
    {
        despawning = true;

        // The clip depends on whether a partial dissolve has already played.
        if (dissolvedPartly)
        {
            dissolveSFX.PlayOneShot(dissolveClips[0]);
        }
        else
        {
            dissolveSFX.PlayOneShot(dissolveClips[1]);
        }
        orcSFX.PlayOneShot(orcClips[1]);

        // The colliders are destroyed before the fade so the dissolving orc stops colliding.
        Destroy(GetComponent<CapsuleCollider>());
        Destroy(GetComponentInChildren<SphereCollider>());

        // Continues from the current slice value. From 0.1 after a partial dissolve it takes about
        // 69 frames to reach 0.55, and from 0.025 about 125.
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
        // The renderer is already hidden, and the object is destroyed only after orcSFX stops
        // playing.
        yield return new WaitWhile(() => orcSFX.isPlaying == true);
        Destroy(gameObject);
    }

    IEnumerator TeleportationDissolve(bool hit)
    {
        despawning = true;

        // Starts at 0.3, or 0.35 after a partial dissolve, and grows 2% per frame to 0.8, which
        // takes about 50 or 42 frames.
        teleportationDissolve = 0.3f;

        if (dissolvedPartly)
        {
            teleportationDissolve += 0.05f;
        }

        surface.material = teleDissolveMat;

        if (hit)
        {
            dissolveSFX.PlayOneShot(dissolveClips[0]);
            orcSFX.PlayOneShot(orcClips[1]);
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
            if (hit)
            {
                hapticFactor += 50;
                Util.ForEach(hands, hand => hand.TriggerHapticPulse(hapticFactor));
            }
            teleportationDissolve *= 1.02f;
            surface.GetPropertyBlock(propBlock);
            propBlock.SetFloat("_DissolveAmount", teleportationDissolve);
            surface.SetPropertyBlock(propBlock);

            yield return new WaitForEndOfFrame();
        }

        GetComponentInChildren<Renderer>().enabled = false;
        yield return new WaitWhile(() => orcSFX.isPlaying == true);
        if (!hit)
        {
            // A missed orc also waits for its dissolve clip, which was set to full volume.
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

    public bool Invulnerable
    {
        get { return invulnerable; }
        set { invulnerable = value; }
    }

}
