// Stands in for the Unity engine: Animator, AnimationEvent, ParticleSystem, AudioSource, AudioClip (records, no playback).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal int m_hash;
        internal float m_time;
        public int nameHash { get { return m_hash; } }
        public float normalizedTime { get { return m_time; } }
        public float length { get { return Animator.StateLength; } }
        public bool loop { get { return false; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == m_hash || Animator.StringToHash("Base Layer." + name) == m_hash; }
        public bool IsTag(string tag) { return false; }
    }

    public enum AnimatorCullingMode { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public class Animator : Behaviour
    {
        internal const float StateLength = 1f;
        int m_state;
        float m_time;
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public int layerCount { get { return 1; } }
        public string currentStateName { get; private set; } = "";

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) { h ^= c; h *= 16777619; }
            return (int)h;
        }
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
            currentStateName = stateName;
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_state = stateNameHash;
            m_time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            currentStateName = "";
        }
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTime);
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_hash = m_state, m_time = m_time }; }
        public bool IsInTransition(int layerIndex) { return false; }
        internal void Tick(float dt) { m_time += dt * speed / StateLength; }
        public void Update(float deltaTime) { Tick(deltaTime); }
        public void Rebind() { m_time = 0f; }

        public void SetTrigger(string name) { m_params[name] = true; }
        public void ResetTrigger(string name) { m_params.Remove(name); }
        public void SetBool(string name, bool value) { m_params[name] = value; }
        public void SetFloat(string name, float value) { m_params[name] = value; }
        public void SetInteger(string name, int value) { m_params[name] = value; }
        public bool GetBool(string name) { return m_params.TryGetValue(name, out object v) && v is bool b && b; }
        public float GetFloat(string name) { return m_params.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public int GetInteger(string name) { return m_params.TryGetValue(name, out object v) && v is int i ? i : 0; }
    }

    public enum AnimationEventSource { NoSource = 0, Legacy = 1, Animator = 2 }

    public sealed class AnimationEvent
    {
        public string stringParameter = "", functionName = "";
        public float floatParameter, time;
        public int intParameter;
        public Object objectReferenceParameter;
        public AnimatorStateInfo animatorStateInfo;
    }

    public class ParticleSystem : Component
    {
        bool m_playing, m_paused;
        double m_start;
        public bool playOnAwake = true, loop = true;
        public float duration = 5f, startDelay, startSpeed = 5f, startSize = 1f, startLifetime = 5f, playbackSpeed = 1f;
        public Color startColor = Color.white;
        public int maxParticles = 1000;
        public float time { get { return m_playing ? (float)(Time.s_time - m_start) : 0f; } }
        public bool isPlaying { get { return m_playing && !m_paused && (loop || Time.s_time - m_start < startDelay + duration); } }
        public bool isStopped { get { return !m_playing; } }
        public bool isPaused { get { return m_paused; } }
        public int particleCount { get { return isPlaying ? 1 : 0; } }

        ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren)) { if (!p.m_paused || !p.m_playing) p.m_start = Time.s_time; p.m_playing = true; p.m_paused = false; }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p.m_playing = false; p.m_paused = false; } }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.m_paused = true; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) if (p.isPlaying) return true; return false; }
    }

    public sealed class AudioClip : Object
    {
        float m_length;
        public AudioClip() { }
        internal AudioClip(string name, float length) { this.name = name; m_length = length; }
        public float length { get { return m_length; } }
        public int frequency { get; internal set; } = 44100;
        public int channels { get; internal set; } = 1;
        public int samples { get { return (int)(m_length * frequency); } }
        public bool isReadyToPlay { get { return true; } }

        // RIFF/WAVE header: data size / byte rate
        internal static AudioClip FromWav(string name, byte[] b)
        {
            var clip = new AudioClip(name, 0f);
            int byteRate = 0;
            for (int i = 12; i + 8 <= b.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(b, i, 4);
                int size = BitConverter.ToInt32(b, i + 4);
                if (id == "fmt " && i + 20 <= b.Length)
                {
                    clip.channels = BitConverter.ToInt16(b, i + 10);
                    clip.frequency = BitConverter.ToInt32(b, i + 12);
                    byteRate = BitConverter.ToInt32(b, i + 16);
                }
                else if (id == "data" && byteRate > 0)
                {
                    clip.m_length = Math.Min(size, b.Length - i - 8) / (float)byteRate;
                    break;
                }
                i += 8 + size + (size & 1);
            }
            return clip;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        bool m_playing, m_paused;
        double m_start, m_pausedAt;
        float m_len;
        bool m_oneShot;
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, panStereo, spatialBlend, minDistance = 1f, maxDistance = 500f;
        public bool loop, mute, playOnAwake = true, ignoreListenerVolume, ignoreListenerPause, bypassEffects;
        public int priority = 128;
        public AudioClip lastOneShot;
        public float lastOneShotVolume;

        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_paused) return false;
                if (loop && !m_oneShot) return true;
                return Time.s_time - m_start < m_len;
            }
        }
        public float time
        {
            get { double t = (m_paused ? m_pausedAt : Time.s_time) - m_start; return m_playing ? (float)(m_len > 0f && loop ? t % m_len : t) : 0f; }
            set { m_start = Time.s_time - value; }
        }
        public void Play()
        {
            if (clip == null) { m_playing = false; return; }
            m_playing = true; m_paused = false; m_oneShot = false;
            m_start = Time.s_time; m_len = clip.length;
        }
        public void Play(ulong delay) { Play(); }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            lastOneShot = c; lastOneShotVolume = volumeScale;
            if (c == null) return;
            m_playing = true; m_paused = false; m_oneShot = true;
            m_start = Time.s_time; m_len = c.length;
        }
        public void Stop() { m_playing = false; m_paused = false; }
        public void Pause() { if (m_playing && !m_paused) { m_paused = true; m_pausedAt = Time.s_time; } }
        public void UnPause() { if (m_paused) { m_paused = false; m_start += Time.s_time - m_pausedAt; } }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            var g = new GameObject("One shot audio");
            g.transform.position = position;
            var s = g.AddComponent<AudioSource>();
            s.clip = clip; s.volume = volume; s.Play();
            Object.Destroy(g, clip != null ? clip.length : 0f);
        }
    }
}
