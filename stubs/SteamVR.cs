// A stand-in for SteamVR, its controllers and its Interaction System, not the real thing:
// just the members that the game's scripts call. The controller's buttons and vibration are plain state
// that the host (in a run, the example or a test) sets and reads.
using System.Collections.Generic;
using UnityEngine;

namespace Valve.VR
{
    public enum SteamVR_Input_Sources { Any, LeftHand, RightHand }

    public static class SteamVR_Input
    {
        public static readonly SteamVR_ActionSet _default = new SteamVR_ActionSet();
    }

    // The game's action set: its boolean input actions.
    public class SteamVR_ActionSet
    {
        public readonly InActions inActions = new InActions();

        public class InActions
        {
            public readonly SteamVR_Action_Boolean GrabPinch = new SteamVR_Action_Boolean();
            public readonly SteamVR_Action_Boolean UseQuiver = new SteamVR_Action_Boolean();
        }
    }

    public class SteamVR_Action_Boolean
    {
        private readonly Dictionary<SteamVR_Input_Sources, bool> states = new Dictionary<SteamVR_Input_Sources, bool>();

        // The controller pressing or releasing the button on that hand.
        public void SetState(SteamVR_Input_Sources source, bool pressed) => states[source] = pressed;

        public bool GetLastState(SteamVR_Input_Sources source) => states.GetValueOrDefault(source);
    }
}

namespace Valve.VR.InteractionSystem
{
    public class Hand : MonoBehaviour
    {
        public SteamVR_Input_Sources handType;

        // The controller's vibration: the pulses asked for, in microseconds, kept so that a run can show them.
        public readonly List<ushort> hapticPulses = new List<ushort>();

        /// <summary>
        /// This only records the pulse, whereas SteamVR's Hand sends it to the controller.
        /// </summary>
        public void TriggerHapticPulse(ushort microSecondsDuration) => hapticPulses.Add(microSecondsDuration);
    }

    // The longbow's arrow hand.
    public class ArrowHand : MonoBehaviour
    {
        public bool HasArrow;

        // Taking an arrow from the quiver.
        public void QuiverUsed() => HasArrow = true;
    }
}
