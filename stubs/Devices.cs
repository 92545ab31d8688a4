// Stand-in for the Unity engine's sound, animation, rendering, scene, event and UI types. Where Unity
// would drive a device (speakers, screen) these keep or record their state; nothing is heard or drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        bool playing;
        float level = 1;

        public AudioClip clip;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public float time;
        public float volume { get => level; set => level = value < 0 ? 0 : value > 1 ? 1 : value; }
        public bool isPlaying => playing && isActiveAndEnabled;

        /// <summary>A disabled source does not play.</summary>
        public void Play() => playing = isActiveAndEnabled;
        public void Stop() { playing = false; time = 0; }
        public void PlayOneShot(AudioClip clip, float volumeScale) => Host.Sounds.Add($"{clip.name} {volumeScale:0.##}");

        internal override void Toggled(bool on) { if (!on) playing = false; }
        internal override void Tick(float dt) { if (isPlaying) time += dt; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        float Get(string name) => values.TryGetValue(name, out var v) ? v : 0;

        /// <summary>
        /// A parameter the animator lacks is simply stored here, whereas Unity warns that it does
        /// not exist.
        /// </summary>
        public void SetBool(string name, bool value) => values[name] = value ? 1 : 0;
        public bool GetBool(string name) => Get(name) != 0;
        public void SetInteger(string name, int value) => values[name] = value;
        public int GetInteger(string name) => (int)Get(name);
        public void SetFloat(string name, float value) => values[name] = value;
    }

    public class Material : Object { }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        internal override void Switched(bool on) { if (!on) isPlaying = false; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Host.LoadLater(sceneBuildIndex);
        public static Scene GetActiveScene() => new Scene { buildIndex = Host.level };
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke()
        {
            foreach (var call in calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}
