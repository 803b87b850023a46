/*
 * Hides the particle and trail effects under this animated object at start-up and turns them on by
 * name when animation events fire. Awake maps each effect to a root node, stored by name in
 * mEffects and once in mEffectsRoots. OnAnimationEvent splits the event string into names, and
 * PlayEffects activates and plays those roots. For trails, a TrailFadeListener added in Awake
 * times each fade from enable and sends OnTrailFaded back here, which deactivates the trail's own
 * object. Objects tagged AlwaysPlay are not hidden by Awake, OnTrailFaded or
 * StopPlayingBindEffects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Animator))]
public class AnimationEffect : MonoBehaviour
{
    /// <summary>
    /// Compared against AnimationEvent.intParameter in OnAnimationEvent to choose how the event
    /// string is read.
    /// </summary>
    public static readonly int AUDIO_EVENT = 1;
    public static readonly int PARTICLE_EVENT = 0;
    public static readonly int HYBRID_EVENT = 2;

    public AudioClip[] _mAudios;

    /// <summary>
    /// Roots keyed by GameObject name; two roots with the same name leave only the last one found
    /// reachable by PlayEffects.
    /// </summary>
    private Dictionary<string, GameObject> mEffects;
    private List<GameObject> mEffectsRoots;
    private bool mHasDestroyed = false;

    void Awake()
    {
        mHasDestroyed = false;
        mEffects = new Dictionary<string, GameObject>();
        mEffectsRoots = new List<GameObject>();
        // The true argument includes inactive children, so effects already switched off in the
        // prefab are still found.
        ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem ps in pss)
        {
            GameObject effectRoot = GetRootEffectNode(ps.gameObject);
            if (!effectRoot.CompareTag("AlwaysPlay"))
            {
                effectRoot.SetActive(false);
            }
            mEffects[effectRoot.name] = effectRoot;
            if (!mEffectsRoots.Contains(effectRoot))
                mEffectsRoots.Add(effectRoot);
        }

        TrailRenderer[] trails = GetComponentsInChildren<TrailRenderer>(true);
        foreach (TrailRenderer trail in trails)
        {
            TrailFadeListener fader = trail.gameObject.AddComponent<TrailFadeListener>();
            fader.fadeEventReceiver = this.gameObject;
            fader.callbackmethod = "OnTrailFaded";

            GameObject effectRoot = GetRootEffectNode(trail.gameObject);
            if (!effectRoot.CompareTag("AlwaysPlay"))
            {
                effectRoot.SetActive(false);
            }
            mEffects[effectRoot.name] = effectRoot;
            if (!mEffectsRoots.Contains(effectRoot))
                mEffectsRoots.Add(effectRoot);
        }
    }

    void OnEnable()
    {
    }

    /// <summary>
    /// Walks up from effectNode to this transform, keeping the last ancestor with a ParticleSystem
    /// or TrailRenderer, so the result is the outermost such node (possibly this object), or
    /// effectNode when none has one. With this → A(PS) → B(PS) → C(PS), starting at C yields A.
    /// effectNode must lie under this transform, since the loop stops only on reaching it.
    /// </summary>
    GameObject GetRootEffectNode(GameObject effectNode)
    {
        GameObject effectRoot = effectNode;
        GameObject particleRoot = effectNode;
        while (effectRoot.transform != this.transform)
        {
            if (effectRoot.transform.parent.GetComponent<ParticleSystem>() != null)
            {
                particleRoot = effectRoot.transform.parent.gameObject;
            }
            else
            {
                TrailRenderer trailRenderer = effectRoot.transform.parent.GetComponent<TrailRenderer>();
                if (trailRenderer != null)
                {
                    particleRoot = trailRenderer.gameObject;
                }
            }
            effectRoot = effectRoot.transform.parent.gameObject;
        }
        return particleRoot;
    }

    /// <summary>
    /// Receives the trail's own object, not its effect root, so a root holding other systems stays
    /// active.
    /// </summary>
    void OnTrailFaded(GameObject fadedTrail)
    {
        if (!fadedTrail.CompareTag("AlwaysPlay"))
        {
            fadedTrail.SetActive(false);
        }
    }

    public void StopPlayingBindEffects()
    {
        for (int i = 0; i < mEffectsRoots.Count; i++)
        {
            if (!mEffectsRoots[i].CompareTag("AlwaysPlay"))
            {
                mEffectsRoots[i].SetActive(false);
            }
        }
    }

    public void HideAllBindEffects()
    {
        for (int i = 0; i < mEffectsRoots.Count; i++)
        {
            mEffectsRoots[i].SetActive(false);
        }
    }

    /// <summary>
    /// Like HideAllBindEffects, this ignores the AlwaysPlay tag; only the root equal to exception
    /// is left as it is.
    /// </summary>
    public void HideBindEffectsExcept(GameObject exception)
    {
        for (int i = 0; i < mEffectsRoots.Count; i++)
        {
            if (mEffectsRoots[i] == exception)
                continue;
            mEffectsRoots[i].SetActive(false);
        }
    }


    void OnAnimationEvent(AnimationEvent evt)
    {
        int evtType = evt.intParameter;
        if (evtType == PARTICLE_EVENT)
        {
            this.PlayEffects(evt.stringParameter.Split("|".ToCharArray()));
        }
        else if (evtType == AUDIO_EVENT)
        {
            // Audio events are read like particle events: every part is passed to PlayEffects as
            // an effect name.
            string[] par = evt.stringParameter.Split("|".ToCharArray());

            this.PlayEffects(par);
        }
        else if (evtType == HYBRID_EVENT)
        {
            // The first part is dropped and the rest are effect names, e.g. "x|Fire|Smoke" plays
            // Fire and Smoke.
            string[] par = evt.stringParameter.Split("|".ToCharArray());
            List<string> pureEff = new List<string>();
            for (int n = 1; n < par.Length; n++)
            {
                pureEff.Add(par[n]);
            }

            this.PlayEffects(pureEff.ToArray());
        }
    }

    /// <summary>
    /// A name missing from mEffects throws KeyNotFoundException; names must match exactly.
    /// </summary>
    private void PlayEffects(string[] effectNames)
    {
        for (int i = 0; i < effectNames.Length; i++)
        {
            var name = effectNames[i];
            // Turn on the particle system
            mEffects[name].SetActive(true);

            // Play if available
            ParticleSystem ps = mEffects[name].particleSystem;
            // In edit mode the root is only activated, not played.
            if (ps != null && Application.isPlaying)
            {
                ps.Play();
            }
        }
    }
}

[ExecuteInEditMode]
public class TrailFadeListener : MonoBehaviour
{
    /// <summary>
    /// Shared by all listeners and keyed by GameObject, so a second listener added to the same
    /// object destroys itself in Awake.
    /// </summary>
    private static Dictionary<GameObject, TrailFadeListener> instances = new Dictionary<GameObject, TrailFadeListener>();

    public GameObject fadeEventReceiver;
    public string callbackmethod;
    public float extraTime = 0.5f; // waiting time after the trail has fadeout.

    private float mTimeSinceEnable;
    private TrailRenderer mTrailRenderer;
    private bool mCheckFade = false;

    void Awake()
    {
        if (instances.ContainsKey(this.gameObject))
        {
            UnityEngine.Object.Destroy(this);
        }
        else
        {
            instances.Add(this.gameObject, this);
            mTrailRenderer = GetComponent<TrailRenderer>();
        }
    }

    void OnDestroy()
    {
        instances.Remove(this.gameObject);
    }

    void OnEnable()
    {
        // Each enable, including re-activation by PlayEffects, restarts the timer and re-arms one
        // callback.
        this.mTimeSinceEnable = 0;
        mCheckFade = true;
    }

    void Update()
    {
        if (!Application.isPlaying) return;

        if (mCheckFade)
        {
            this.mTimeSinceEnable += Time.deltaTime;
            // Fires once the elapsed time reaches the trail lifetime plus extraTime, e.g. time 1.0
            // and extraTime 0.5 give 1.5 seconds after enable.
            if (this.mTimeSinceEnable >= this.mTrailRenderer.time + extraTime)
            {
                if (this.fadeEventReceiver != null && !String.IsNullOrEmpty(this.callbackmethod))
                {
                    this.fadeEventReceiver.SendMessage(this.callbackmethod, this.gameObject, SendMessageOptions.DontRequireReceiver);
                }
                mCheckFade = false;
            }
        }
    }
}
