// Stand-in for the Unity engine's built-in components and assets (no Unity runs here): Animation, Animator, audio,
// ParticleSystem, colliders, Camera, Texture. They keep their state; nothing is drawn or heard.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public bool Play() { return true; }
        public void Stop() { }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        /// <summary>Time in the state in units of its length (each state is taken as 1 second long).</summary>
        public float normalizedTime { get; internal set; }
        /// <summary>Matches the full path ("Base Layer.idle") or the short name ("idle").</summary>
        public bool IsName(string name)
        {
            if (state == null || name == null) return false;
            return state == name || state.EndsWith("." + name) || name.EndsWith("." + state);
        }
    }

    public class Animator : Behaviour
    {
        string m_state;
        float m_startTime, m_startNormalized;
        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
            m_endSent = false;
            m_startNormalized = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            m_startTime = Time.time;
        }
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
        {
            Play(stateName, layer, normalizedTime);
        }
        bool m_endSent;
        /// <summary>Each state's clip ends with an animation event named after it ("Base Layer.in" sends
        /// "inEnd" to the object's scripts; a numbered variant shares its clip's event: "out2" sends "outEnd"),
        /// sent once when the state's one second has passed.</summary>
        internal void FireEndEvent()
        {
            if (m_state == null || m_endSent || GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) return;
            m_endSent = true;
            gameObject.SendMessage(m_state.Substring(m_state.LastIndexOf('.') + 1).TrimEnd("0123456789".ToCharArray()) + "End", SendMessageOptions.DontRequireReceiver);
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { state = m_state, normalizedTime = m_startNormalized + (Time.time - m_startTime) * speed };
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public void Play() { }
        public void Stop() { }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Collider : Behaviour { }
    public class BoxCollider : Collider { }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object in the scene, or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Behaviour b in EngineLoop.behaviours)
                    if (b is Camera && !b.destroyed && b.isActiveAndEnabled) return (Camera)b;
                return null;
            }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
}
