// Stands in for Unity's sound and animation (UnityEngine). There is no output here: each clip
// played and each animation started prints a line, and both keep time for their length.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    public enum AudioRolloffMode { Logarithmic }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public AudioRolloffMode rolloffMode;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public float spread;
        [NonSerialized] private bool playing;
        [NonSerialized] private float startTime;

        /// <summary>Until the clip's length has passed, or until stopped when it loops.</summary>
        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
            Print(clip);
        }

        public void Stop()
        {
            playing = false;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            Print(clip);
        }

        private static void Print(AudioClip clip)
        {
            if (clip != null)
                Console.WriteLine("sound " + clip.name);
        }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public float length { get; set; }
        public WrapMode wrapMode { get; set; }

        public void AddEvent(AnimationEvent evt)
        {
            events.Add(evt);
        }
    }

    public class Animation : Behaviour
    {
        private List<AnimationClip> clips = new List<AnimationClip>();
        [NonSerialized] private AnimationClip current;
        [NonSerialized] private float time;

        public void AddClip(AnimationClip clip, string newName)
        {
            clip.name = newName;
            clips.Add(clip);
        }

        public bool isPlaying
        {
            get { return current != null && (current.wrapMode == WrapMode.Loop || time < current.length); }
        }

        public bool Play(string animation)
        {
            AnimationClip clip = clips.Find(c => c.name == animation);
            if (clip == null)
            {
                Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            current = clip;
            time = 0f;
            Console.WriteLine("animation " + name + " " + animation);
            return true;
        }

        /// <summary>No blending here: the clip starts at once.</summary>
        public void CrossFade(string animation)
        {
            Play(animation);
        }

        /// <summary>Advances the clip; its events call their methods by name, once each pass.</summary>
        internal override void Tick()
        {
            if (!isPlaying)
                return;
            AnimationClip clip = current;
            float from = time;
            time += Time.deltaTime;
            bool wrapped = clip.wrapMode == WrapMode.Loop && clip.length > 0f && time >= clip.length;
            foreach (AnimationEvent evt in clip.events.ToArray())
            {
                if ((evt.time > from && evt.time <= time) || (wrapped && evt.time <= time - clip.length))
                    SendMessage(evt.functionName);
                if (current != clip)
                    return;
            }
            if (wrapped)
                time -= clip.length;
        }
    }
}
