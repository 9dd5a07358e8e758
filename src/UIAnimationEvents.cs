/*
 * Each public call hands Transition an Animator state and a coroutine. Transition stops the one
 * still running and restarts layer 0 at the new state, so only the latest screen change completes
 * its hide, show and follow-up. Run hides the seven screens, shows an optional object during the
 * wait, then shows the target and calls its follow-up on Gameplay. The prize calls bypass current
 * and run alongside, so a reward can overlap a transition and other rewards.
 */
using System;
using System.Collections;
using UnityEngine;

// The canvas's animations: each call plays its state, hides the screens at its start, shows the
// next one at its end and passes its events to Gameplay.
public class UIAnimationEvents : MonoBehaviour {

    private const float transitionTime = 0.5f;
    private const float introTime = 1f;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private GameObject intro;

    [SerializeField]
    private GameObject title;

    [SerializeField]
    private GameObject inGame;

    [SerializeField]
    private GameObject pause;

    [SerializeField]
    private GameObject gameOver;

    [SerializeField]
    private GameObject shop;

    [SerializeField]
    private GameObject reward;

    [SerializeField]
    private GameObject settings;

    [SerializeField]
    private GameObject buySkin;

    private Coroutine current;
    private int rewardsShowing = 0;

    /// <summary>
    /// Skipping the intro waits zero seconds, so the routine never yields: StartCoroutine runs it
    /// through, and the title shows and ambient starts within this call.
    /// </summary>
    public void ZeroToStart(bool skipIntro) {
        if (skipIntro) {
            Transition("Start", Run(0f, null, title, () => Gameplay.Instance.StartAmbient()));
        }
        else {
            Transition("ZeroToStart", Run(introTime, intro, title, () => Gameplay.Instance.StartAmbient()));
        }
    }

    public void StartToPlay() {
        Transition("StartToPlay", Run(transitionTime, null, inGame, null));
    }

    public void ToPause() {
        Transition("ToPause", Run(transitionTime, null, pause, null));
    }

    public void FromPause() {
        Transition("FromPause", Run(transitionTime, null, inGame, () => Gameplay.Instance.Play()));
    }

    public void GameOver() {
        Transition("GameOver", Run(transitionTime, null, gameOver, null));
    }

    public void ToShop() {
        Transition("ToShop", Run(transitionTime, null, shop, null));
    }

    public void FromShop() {
        Transition("FromShop", Run(transitionTime, null, title, null));
    }

    public void ToSettings() {
        Transition("ToSettings", Run(transitionTime, null, settings, null));
    }

    public void FromSettings() {
        Transition("FromSettings", Run(transitionTime, null, title, null));
    }

    public void SettingUnlocked() {
        Transition("SettingUnlocked", Unlocked());
    }

    /// <summary>
    /// Play swaps the Animator state here without stopping current, so a screen change already
    /// under way still finishes its hide and show.
    /// </summary>
    public void VideoPrize() {
        animator.Play("Base Layer.VideoPrize", 0, 0f);
        StartCoroutine(Prize(() => Gameplay.Instance.VideoReward()));
    }

    public void GiftPrize() {
        animator.Play("Base Layer.GiftPrize", 0, 0f);
        StartCoroutine(Prize(() => Gameplay.Instance.GiftReward()));
    }

    // A new state replaces the running one, as Animator.Play does (its pending events are dropped).
    void Transition(string state, IEnumerator routine) {
        if (current != null) {
            StopCoroutine(current);
        }
        animator.Play("Base Layer." + state, 0, 0f);
        current = StartCoroutine(routine);
    }

    IEnumerator Run(float time, GameObject during, GameObject shown, Action atEnd) {
        SetActive(intro, false);
        SetActive(title, false);
        SetActive(inGame, false);
        SetActive(pause, false);
        SetActive(gameOver, false);
        SetActive(shop, false);
        SetActive(settings, false);
        // during is null for every caller but the intro, and SetActive skips null, so most
        // transitions just wait with all screens hidden.
        SetActive(during, true);
        if (time > 0f) {
            yield return new WaitForSeconds(time);
        }
        SetActive(during, false);
        SetActive(shown, true);
        current = null;
        if (atEnd != null) {
            atEnd();
        }
    }

    IEnumerator Unlocked() {
        SetActive(shop, true);
        Gameplay.Instance.Boom();
        // The unlock spans one transitionTime: 0.25 s before the swipe and 0.25 s more before the
        // skin offer shows. It hides no other screen.
        yield return new WaitForSeconds(transitionTime / 2f);
        Gameplay.Instance.SwipeSettingMiddle(true);
        yield return new WaitForSeconds(transitionTime / 2f);
        SetActive(buySkin, true);
        current = null;
    }

    // The reward shows over the current screen; it hides when the last one shown has paid out.
    IEnumerator Prize(Action pay) {
        // Two prizes started 0.2 s apart: the first pays at 0.5 s and leaves the count at 1, so
        // the panel stays; the second pays at 0.7 s, the count reaches 0 and the panel hides.
        rewardsShowing++;
        SetActive(reward, true);
        yield return new WaitForSeconds(transitionTime);
        pay();
        rewardsShowing--;
        if (rewardsShowing == 0) {
            SetActive(reward, false);
        }
    }

    void SetActive(GameObject screen, bool active) {
        if (screen != null) {
            screen.SetActive(active);
        }
    }
}
