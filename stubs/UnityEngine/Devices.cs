// Stand-in for the Unity engine, which is not rebuilt: audio and animation devices, which only record calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;

        // No sound; only marks the source as playing.
        public void Play() => isPlaying = true;
    }

    public class Animator : Behaviour
    {
        // Every parameter set, by name, for the start to print.
        public Dictionary<string, object> Values = new Dictionary<string, object>();

        public void SetTrigger(string name) => Values[name] = true;

        public void SetFloat(string name, float value) => Values[name] = value;

        public void SetInteger(string name, int value) => Values[name] = value;

        public void SetBool(string name, bool value) => Values[name] = value;
    }
}
