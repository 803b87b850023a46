// Stands in for the Unity engine: Animator, AnimationEvent, ParticleSystem, AudioSource, AudioClip (records, no playback).
using System;

namespace UnityEngine;

public class RuntimeAnimatorController : Object { }

public struct AnimatorStateInfo
{
    internal int m_hash;
    internal float m_time;
    public int nameHash => m_hash;
    public float normalizedTime => m_time;
    public bool IsName(string name) => Animator.StringToHash(name) == m_hash || Animator.StringToHash("Base Layer." + name) == m_hash;
}

// state length 1 s: normalizedTime advances by deltaTime * speed each frame
public class Animator : Behaviour
{
    int m_state;
    float m_time;
    public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    public float speed { get; set; } = 1f;

    public static int StringToHash(string name)
    {
        uint h = 2166136261;
        foreach (char c in name) { h ^= c; h *= 16777619; }
        return (int)h;
    }
    public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
    public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
    {
        m_state = stateNameHash;
        m_time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
    }
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_hash = m_state, m_time = m_time };
    internal void Tick(float dt) => m_time += dt * speed;
}

public sealed class AnimationEvent
{
    public string stringParameter = "", functionName = "";
    public float floatParameter;
    public int intParameter;
    public Object objectReferenceParameter;
}

public class ParticleSystem : Component
{
    bool m_playing, m_paused;
    double m_start;
    public bool loop = true;
    public float duration = 5f, startDelay;
    public bool isPlaying => m_playing && !m_paused && (loop || Time.s_time - m_start < startDelay + duration);
    public bool isPaused => m_paused;

    ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    public void Play(bool withChildren = true)
    {
        foreach (ParticleSystem p in Systems(withChildren)) { if (!p.m_paused) p.m_start = Time.s_time; p.m_playing = true; p.m_paused = false; }
    }
    public void Stop(bool withChildren = true) { foreach (ParticleSystem p in Systems(withChildren)) p.m_playing = p.m_paused = false; }
    public void Pause(bool withChildren = true) { foreach (ParticleSystem p in Systems(withChildren)) p.m_paused = p.m_playing; }
}

public sealed class AudioClip : Object
{
    public float length { get; private set; }
    public AudioClip() { }
    internal AudioClip(string name, float length) { this.name = name; this.length = length; }

    // RIFF/WAVE: length = data size / byte rate
    internal static AudioClip FromWav(string name, byte[] b)
    {
        int byteRate = 0;
        for (int i = 12; i + 8 <= b.Length;)
        {
            string id = System.Text.Encoding.ASCII.GetString(b, i, 4);
            int size = BitConverter.ToInt32(b, i + 4);
            if (id == "fmt " && i + 20 <= b.Length) byteRate = BitConverter.ToInt32(b, i + 16);
            else if (id == "data" && byteRate > 0) return new AudioClip(name, Math.Min(size, b.Length - i - 8) / (float)byteRate);
            i += 8 + size + (size & 1);
        }
        return new AudioClip(name, 0f);
    }
}

public class AudioSource : Behaviour
{
    bool m_playing, m_paused, m_oneShot;
    double m_start, m_pausedAt;
    float m_len;
    public AudioClip clip;
    public float volume = 1f, pitch = 1f;
    public bool loop, mute, playOnAwake = true;
    public AudioClip lastOneShot;
    public float lastOneShotVolume;

    // playing until Stop/Pause, or until the clip's length in game time has passed when not looping
    public bool isPlaying => m_playing && !m_paused && (loop && !m_oneShot || Time.s_time - m_start < m_len);
    public float time => m_playing ? (float)((m_paused ? m_pausedAt : Time.s_time) - m_start) : 0f;
    void Begin(AudioClip c, bool oneShot)
    {
        m_playing = true; m_paused = false; m_oneShot = oneShot;
        m_start = Time.s_time; m_len = c.length;
    }
    public void Play() { if (clip != null) Begin(clip, false); else m_playing = false; }
    public void PlayOneShot(AudioClip c, float volumeScale = 1f)
    {
        lastOneShot = c; lastOneShotVolume = volumeScale;
        if (c != null) Begin(c, true);
    }
    public void Stop() => m_playing = m_paused = false;
    public void Pause() { if (m_playing && !m_paused) { m_paused = true; m_pausedAt = Time.s_time; } }
    public void UnPause() { if (m_paused) { m_paused = false; m_start += Time.s_time - m_pausedAt; } }
}
