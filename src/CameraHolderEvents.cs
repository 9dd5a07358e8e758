/*
 * Every call goes through Transition, which stops the running coroutine, plays the named state
 * from its start and starts a timer coroutine in its place, so only one timed callback waits at a
 * time. Run waits, then calls Gameplay: Play after StartToPlay, ShopEntered after ToShop. Swipe
 * calls SwipeSettingMiddle halfway and SwipeSettingFinished at the end. changingSetting is set
 * during a swipe and cleared by any new transition or at the end of the swipe.
 */
using System;
using System.Collections;
using UnityEngine;

// The camera holder's animations: each call plays its state and passes its events to Gameplay.
public class CameraHolderEvents : MonoBehaviour {

    private const float transitionTime = 0.5f;
    private const float introTime = 1f;

    [SerializeField]
    private Animator animator;

    private bool changingSetting = false;
    private Coroutine current;

    public void ZeroToStart(bool skipIntro) {
        // Skipping the intro plays "Start" with no wait and no callback.
        Transition(skipIntro ? "Start" : "ZeroToStart", Run(skipIntro ? 0f : introTime, null));
    }

    public void StartToPlay() {
        Transition("StartToPlay", Run(transitionTime, () => Gameplay.Instance.Play()));
    }

    public void ToShop() {
        Transition("ToShop", Run(transitionTime, () => Gameplay.Instance.ShopEntered()));
    }

    public void FromShop() {
        Transition("FromShop", Run(transitionTime, null));
    }

    public void SettingSwipeLeft() {
        Transition("SettingSwipeLeft", Swipe(true));
        // Set after Transition, which clears it.
        changingSetting = true;
    }

    public void SettingSwipeRight() {
        Transition("SettingSwipeRight", Swipe(false));
        changingSetting = true;
    }

    public bool IsChangingSetting() {
        return changingSetting;
    }

    public void SetCameraControlToManual(bool manual) {
        animator.enabled = !manual;
    }

    // A new state replaces the running one, as Animator.Play does (its pending events are dropped).
    void Transition(string state, IEnumerator routine) {
        if (current != null) {
            StopCoroutine(current);
        }
        changingSetting = false;
        // Normalized time 0 restarts the state from the beginning even if it is already playing.
        animator.Play("Base Layer." + state, 0, 0f);
        current = StartCoroutine(routine);
    }

    IEnumerator Run(float time, Action atEnd) {
        if (time > 0f) {
            yield return new WaitForSeconds(time);
        }
        current = null;
        if (atEnd != null) {
            atEnd();
        }
    }

    IEnumerator Swipe(bool left) {
        changingSetting = true;
        // Two halves of 0.25 seconds each.
        yield return new WaitForSeconds(transitionTime / 2f);
        Gameplay.Instance.SwipeSettingMiddle(left);
        yield return new WaitForSeconds(transitionTime / 2f);
        // Cleared first: SwipeSettingFinished may start the next queued swipe.
        changingSetting = false;
        current = null;
        Gameplay.Instance.SwipeSettingFinished(left);
    }
}
