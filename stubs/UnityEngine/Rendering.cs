// Stand-in for UnityEngine (rendering, animation, audio, physics): plain holders of what the game sets and reads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A view into the world; projects points with a perspective of fieldOfView degrees.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public RenderTexture targetTexture { get; set; }

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = MathF.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            return p.z == 0f
                ? new Vector3(0.5f, 0.5f, 0f)
                : new Vector3(p.x / (p.z * tan * aspect) * 0.5f + 0.5f, p.y / (p.z * tan) * 0.5f + 0.5f, p.z);
        }
    }

    public class RenderTexture : Object
    {
    }

    public class Mesh : Object
    {
    }

    /// <summary>Keeps the shader properties set on it.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => _floats[name] = value;
    }

    public class Sprite : Object
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Renderer : Component
    {
        public Material[] materials { get; set; } = new Material[1];

        public Material material
        {
            get => materials.FirstOrDefault();
            set => materials = new[] { value }.Concat(materials.Skip(1)).ToArray();
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    /// <summary>3D text.</summary>
    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Plays nothing; keeps the clip it was given.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class AnimationClip : Object
    {
        /// <summary>Seconds; set by whoever creates the clip.</summary>
        public float length { get; set; }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4,
    }

    public sealed class AnimationState
    {
        public string name { get; internal set; }

        public float speed { get; set; } = 1f;
    }

    /// <summary>Legacy animation component: records which clip plays and per-clip speeds.</summary>
    public class Animation : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        [NonSerialized] private string _playing;

        public AnimationClip clip { get; set; }

        public AnimationState this[string name]
            => _states.TryGetValue(name, out AnimationState s) ? s : _states[name] = new AnimationState { name = name };

        public bool Play() => clip && Play(clip.name, PlayMode.StopSameLayer);

        public bool Play(string animation, PlayMode mode)
        {
            _playing = animation;
            return true;
        }

        public void Stop() => _playing = null;
    }

    /// <summary>State of an animator layer.</summary>
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
    }

    /// <summary>Script attached to animator states; gets state enter/update/exit.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    /// <summary>
    /// Animator without a controller graph: parameters are recorded, and Play, SetTrigger or a changed
    /// SetBool enter a state named after the argument. A state lasts stateLength seconds at speed 1; its
    /// StateMachineBehaviours (copied per animator from stateBehaviours) get enter, update and exit.
    /// </summary>
    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        [NonSerialized] private StateMachineBehaviour[] _behaviours;
        [NonSerialized] private string _state;
        [NonSerialized] private float _normalizedTime;
        [NonSerialized] private bool _exited = true;

        /// <summary>Stand-in only: the behaviours on the controller's states.</summary>
        public List<StateMachineBehaviour> stateBehaviours = new List<StateMachineBehaviour>();

        /// <summary>Stand-in only: how long each state lasts, in seconds at speed 1.</summary>
        public float stateLength = 1f;

        /// <summary>Stand-in only: the controller's default state, entered each time the animator is enabled.</summary>
        public string defaultState = "Default";

        public float speed { get; set; } = 1f;

        private void OnEnable()
        {
            Rebind();
            Enter(defaultState, 0f);
        }

        public bool GetBool(string name) => _parameters.TryGetValue(name, out object v) && v is bool b && b;

        public void SetBool(string name, bool value)
        {
            bool changed = GetBool(name) != value;
            _parameters[name] = value;
            if (changed)
            {
                Enter(name, 0f);
            }
        }

        public void SetTrigger(string name) => Enter(name, 0f);

        public void Play(string stateName) => Enter(stateName, 0f);

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (_state != null && Hash(_state) == stateNameHash)
            {
                _normalizedTime = normalizedTime;
            }
            else
            {
                Enter("#" + stateNameHash, normalizedTime);
            }
        }

        public void Rebind()
        {
            _parameters.Clear();
            _state = null;
            _exited = true;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            fullPathHash = _state == null ? 0 : _state.StartsWith("#") ? int.Parse(_state.Substring(1)) : Hash(_state),
            normalizedTime = _normalizedTime,
            length = stateLength,
        };

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => Behaviours().OfType<T>().ToArray();

        private StateMachineBehaviour[] Behaviours()
            => _behaviours ??= stateBehaviours.Where(b => b).Select(b => Instantiate(b)).ToArray();

        private void Enter(string state, float normalizedTime)
        {
            ExitState();
            _state = state;
            _normalizedTime = normalizedTime;
            _exited = false;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in Behaviours())
            {
                b.OnStateEnter(this, info, 0);
            }
        }

        private void ExitState()
        {
            if (_exited)
            {
                return;
            }
            _exited = true;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in Behaviours())
            {
                b.OnStateExit(this, info, 0);
            }
        }

        private void Update()
        {
            if (_exited)
            {
                return;
            }
            _normalizedTime += stateLength > 0f ? Time.deltaTime * speed / stateLength : 1f;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in Behaviours())
            {
                b.OnStateUpdate(this, info, 0);
            }
            if (_normalizedTime >= 1f)
            {
                ExitState();
            }
        }

        private static int Hash(string s)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in s)
                {
                    h = (h ^ c) * 16777619;
                }
                return h;
            }
        }
    }
}

namespace UnityEngine.Playables
{
    /// <summary>Timeline player; the stand-in has no timelines.</summary>
    public class PlayableDirector : Behaviour
    {
    }
}
