using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Valve.VR;
using Valve.VR.InteractionSystem;

// The host's part of the game, which Unity and the rest of the game play in the real thing: the scene and the
// enemies' prefabs built in code, the spawner's paths, the arrows' hits, the physics' trigger events on the quiver
// and the controller's buttons.
public class GameScene
{
    public readonly Logger Logger;
    public readonly Text ScoreText;
    public readonly Hand LeftHand;
    public readonly Hand RightHand;
    public readonly ArrowHand ArrowHand;
    public readonly Quiver Quiver;
    public readonly Material DissolveMaterial = new Material();
    public readonly Material TeleportMaterial = new Material();
    public readonly AudioClip[] DissolveClips = { new AudioClip { length = 0.5f }, new AudioClip { length = 0.5f }, new AudioClip { length = 1f } };
    public readonly AudioClip[] VoiceClips = { new AudioClip { length = 0.5f }, new AudioClip { length = 1f } };
    private bool handInQuiver;

    // Starts from an empty scene.
    public GameScene()
    {
        // Engine.Clear destroys every object left by an earlier scene and sets Time.time back to
        // 0. Each test builds its own GameScene this way, because the engine's object list is
        // static.
        Engine.Clear();
        Logger = new GameObject("Logger").AddComponent<Logger>();
        var score = new GameObject("ScoreText");
        ScoreText = score.AddComponent<Text>();
        score.AddComponent<ScoreUpdater>().logger = Logger;

        LeftHand = MakeHand("LeftHand", SteamVR_Input_Sources.LeftHand);
        RightHand = MakeHand("RightHand", SteamVR_Input_Sources.RightHand);
        var arrowHand = new GameObject("ArrowHand");
        arrowHand.transform.parent = RightHand.transform;
        ArrowHand = arrowHand.AddComponent<ArrowHand>();
        Quiver = new GameObject("Quiver").AddComponent<Quiver>();
        Quiver.ArrowHand = RightHand.gameObject;
        // SteamVR_Input._default is static and Engine.Clear leaves it alone, so a button held in
        // an earlier scene would stay pressed without this reset.
        Press(false, false);

        // RenderSettings is static too. A new skybox material and sun per scene keep the previous
        // scene's rotation from carrying over.
        RenderSettings.skybox = new Material();
        RenderSettings.sun = new GameObject("Sun").AddComponent<Light>();
        new GameObject("Sky").AddComponent<RotateSkybox>();
    }

    private static Hand MakeHand(string name, SteamVR_Input_Sources handType)
    {
        var hand = new GameObject(name).AddComponent<Hand>();
        // Touch passes this collider to the quiver's trigger messages. Without it, GetComponent
        // gives null.
        hand.gameObject.AddComponent<SphereCollider>();
        hand.handType = handType;
        return hand;
    }

    public Orc SpawnOrc(params Vector3[] path)
    {
        var orc = Spawn<Orc>("Orc", path);
        orc.orcSFX = orc.gameObject.AddComponent<AudioSource>();
        orc.orcClips = VoiceClips;
        return orc;
    }

    public Pegator SpawnPegator(params Vector3[] path)
    {
        var pegator = Spawn<Pegator>("Pegator", path);
        pegator.pegatorSFX = pegator.gameObject.AddComponent<AudioSource>();
        pegator.pegatorClips = VoiceClips;
        return pegator;
    }

    // The prefab: an agent, a disabled capsule collider, the head (child 0) with a disabled sphere collider,
    // the body (child 1) with the renderer; then the spawner hands it its path.
    private T Spawn<T>(string name, Vector3[] path) where T : MonoBehaviour, new()
    {
        var enemy = new GameObject(name);
        enemy.AddComponent<NavMeshAgent>();
        enemy.AddComponent<CapsuleCollider>().enabled = false;
        var head = new GameObject(name + "Head");
        head.transform.parent = enemy.transform;
        head.AddComponent<SphereCollider>().enabled = false;
        // The body must stay the second child: the tests reach its renderer through GetChild(1).
        var body = new GameObject(name + "Body");
        body.transform.parent = enemy.transform;
        body.AddComponent<Renderer>();

        // This is dynamic because Orc and Pegator share these fields only by name. A misnamed
        // member fails at run time with a RuntimeBinderException, not at compile time.
        dynamic script = enemy.AddComponent<T>();
        script.dissolveMat = DissolveMaterial;
        script.teleDissolveMat = TeleportMaterial;
        script.dissolveSFX = enemy.AddComponent<AudioSource>();
        script.dissolveClips = DissolveClips;
        script.logger = Logger;
        // ToArray runs the Select now, so each target object is made once, at spawn. An empty path
        // gives an empty Targets array.
        script.Targets = path.Select(point =>
        {
            var target = new GameObject(name + "Target").transform;
            target.position = point;
            return target;
        }).ToArray();
        return script;
    }

    // An arrow hitting the enemy.
    public GameObject Hit(MonoBehaviour enemy, bool headshot = false, bool special = false)
    {
        var arrow = new GameObject("Arrow");
        // The arrow is returned so that callers can check it was destroyed. Gone looks it up by
        // the name "Arrow", so any earlier arrow still in the scene also counts.
        var damage = new DamageInfo { Projectile = arrow, Headshot = headshot, Special = special };
        // With DontRequireReceiver, hitting an object that has no ApplyDamage does nothing.
        enemy.gameObject.SendMessage("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
        return arrow;
    }

    // The right controller's GrabPinch and UseQuiver buttons.
    public void Press(bool grabPinch, bool useQuiver)
    {
        // Only the right hand's source is set; the left hand's state is left as it was.
        SteamVR_Input._default.inActions.GrabPinch.SetState(RightHand.handType, grabPinch);
        SteamVR_Input._default.inActions.UseQuiver.SetState(RightHand.handType, useQuiver);
    }

    public void ReachIntoQuiver()
    {
        handInQuiver = true;
        Touch("OnTriggerEnter");
    }

    public void LeaveQuiver()
    {
        handInQuiver = false;
        Touch("OnTriggerExit");
    }

    private void Touch(string trigger) =>
        Quiver.gameObject.SendMessage(trigger, RightHand.GetComponent<SphereCollider>(), SendMessageOptions.DontRequireReceiver);

    // Runs frames; while the hand is in the quiver the physics reports it staying there each frame.
    public void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            // The stay message goes before the frame. So in QuiverTests, entering and then five
            // frames give six 250 µs pulses: one on entering and one per frame.
            if (handInQuiver)
                Touch("OnTriggerStay");
            Engine.Frame();
        }
    }

    /// <summary>
    /// This is true once no object of that exact name is left. Target objects are named "OrcTarget"
    /// and so on, so they don't count.
    /// </summary>
    public static bool Gone(string name) => GameObject.Find(name) == null;
}
