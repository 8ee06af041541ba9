/*
 * Lets the assigned hand draw an arrow from a quiver trigger volume. When that hand enters the
 * volume without an arrow, a per-frame haptic buzz starts. Holding GrabPinch and UseQuiver
 * together inside the volume runs RechargeQuiver, which notifies the hand's ArrowHand and sets
 * quiverUsed, and that ends the buzz. A one-second rechargeDone lock then blocks repeated draws.
 */
using System.Collections;
using System.Collections.Generic;
using Valve.VR;
using Valve.VR.InteractionSystem;
using UnityEngine;

public class Quiver : MonoBehaviour
{
    private GameObject arrowHand;

    private bool quiverUsed;
    private float rechargeTime = 1.0f;
    private bool rechargeDone = true;


    private void OnTriggerEnter(Collider other)
    {
        if (arrowHand != null
            && other.Equals(arrowHand.GetComponent<SphereCollider>())) {
            // Re-entering is what clears quiverUsed, so each visit to the volume allows at most
            // one draw.
            quiverUsed = false;
            if (!other.GetComponentInChildren<ArrowHand>().HasArrow)
                StartCoroutine("HapticFeedback");
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (arrowHand != null
            && other.Equals(arrowHand.GetComponent<SphereCollider>())
            && SteamVR_Input._default.inActions.GrabPinch.GetLastState(arrowHand.GetComponent<Hand>().handType)
            && SteamVR_Input._default.inActions.UseQuiver.GetLastState(arrowHand.GetComponent<Hand>().handType)) {
            // Both gates matter, because quiverUsed alone would still allow a draw right after
            // re-entry during the recharge second.
            if (quiverUsed || !rechargeDone)
                return;
            if (!other.GetComponentInChildren<ArrowHand>().HasArrow)
                StartCoroutine("RechargeQuiver");  
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Stops the buzz started by its string name, since only name-started coroutines can be
        // stopped this way.
        StopCoroutine("HapticFeedback");
    }

    IEnumerator RechargeQuiver()
    {
        arrowHand.GetComponent<Hand>().TriggerHapticPulse(10000);
        arrowHand.GetComponent<Hand>().TriggerHapticPulse(5000);
        arrowHand.GetComponent<Hand>().TriggerHapticPulse(2500);
        arrowHand.GetComponentInChildren<ArrowHand>().QuiverUsed();
        quiverUsed = true;
        rechargeDone = false;
        yield return new WaitForSeconds(rechargeTime);
        rechargeDone = true;
    }

    IEnumerator HapticFeedback()
    {
        // The loop ends only when RechargeQuiver or the QuiverUsed setter sets quiverUsed, or when
        // the hand leaves the volume.
        while (!quiverUsed)
        {
            arrowHand.GetComponent<Hand>().TriggerHapticPulse(250);
            yield return new WaitForEndOfFrame();
        }
    }

    public bool QuiverUsed
    {
        get { return quiverUsed; }
        set { quiverUsed = value; }
    }
    public GameObject ArrowHand
    {
        get { return arrowHand; }
        set { arrowHand = value; }
    }
}
