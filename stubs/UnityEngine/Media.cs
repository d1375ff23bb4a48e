// Stand-in for the Unity engine: assets as blank placeholders, sound that prints what it plays,
// an animator that keeps its parameters, and sprites.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    // Each clip it plays is written as a line, as the sound device would play it.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;

        public void Play()
        {
            if (clip != null)
            {
                Console.WriteLine($"Sound: {clip.name} (volume {volume:0.##}{(loop ? ", loop" : "")})");
            }
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Console.WriteLine($"Sound: {clip.name} (volume {volume * volumeScale:0.##})");
        }
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    public class Animator : Behaviour
    {
        // The length of the current clip, which the scene sets.
        public float clipLength = 1f;
        internal readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public void SetInteger(string name, int value) { m_Parameters[name] = value; }
        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public void SetTrigger(string name) { m_Parameters[name] = true; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { length = clipLength }; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;

        // A sprite is one unit wide, scaled by its transform.
        public Bounds bounds { get { return new Bounds(transform.position, transform.localScale); } }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
