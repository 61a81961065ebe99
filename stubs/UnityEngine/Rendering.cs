// Stand-in for UnityEngine (rendering, animation, audio, physics): plain holders of what the game sets and reads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A view into the world; projects points with a perspective of FieldOfView degrees.</summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// The field of view is fixed at Unity's default of 60 degrees, whereas Unity's Camera lets
        /// fieldOfView be set.
        /// </summary>
        private const float FieldOfView = 60f;

        public RenderTexture targetTexture { get; set; }

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.go.tag == "MainCamera");

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = MathF.Tan(FieldOfView * Mathf.Deg2Rad * 0.5f);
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

    /// <summary>Nothing is drawn, so shader properties are not kept.</summary>
    public class Material : Object
    {
        public void SetFloat(string name, float value)
        {
        }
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
        public Material[] sharedMaterials { get; set; } = new Material[1];

        public Material material
        {
            // This returns the shared material itself, whereas Unity's Renderer.material gives the
            // renderer its own copy the first time it is read.
            get => sharedMaterials.FirstOrDefault();
            set => sharedMaterials = new[] { value }.Concat(sharedMaterials.Skip(1)).ToArray();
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
        StopAll = 4,
    }

    public sealed class AnimationState
    {
        public float speed { get; set; } = 1f;
    }

    /// <summary>Legacy animation component: keeps the clip and per-clip speeds; nothing is played.</summary>
    public class Animation : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }

        public AnimationState this[string name]
            => _states.TryGetValue(name, out AnimationState s) ? s : _states[name] = new AnimationState();

        public bool Play() => clip;

        /// <summary>
        /// This always reports success, even when no clip has that name, whereas Unity returns
        /// false when the animation cannot be played.
        /// </summary>
        public bool Play(string animation, PlayMode mode) => true;

        public void Stop()
        {
        }
    }

    /// <summary>State of an animator layer.</summary>
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    /// <summary>Script attached to animator states; gets state enter and update.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    /// <summary>
    /// Animator without a controller graph: Play, SetTrigger or a changed SetBool enter a state named
    /// after the argument, and enabling enters "Default". A state lasts one second; its
    /// StateMachineBehaviours (copied per animator from stateBehaviours) get enter and update.
    /// </summary>
    public class Animator : Behaviour
    {
        [NonSerialized] private readonly HashSet<string> _trueBools = new HashSet<string>();
        [NonSerialized] private StateMachineBehaviour[] _behaviours;
        [NonSerialized] private string _state;
        [NonSerialized] private float _normalizedTime;
        [NonSerialized] private bool _exited = true;

        /// <summary>Stand-in only: the behaviours on the controller's states.</summary>
        public List<StateMachineBehaviour> stateBehaviours = new List<StateMachineBehaviour>();

        private void OnEnable()
        {
            Rebind();
            Enter("Default", 0f);
        }

        public void SetBool(string name, bool value)
        {
            if (value ? _trueBools.Add(name) : _trueBools.Remove(name))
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
            _trueBools.Clear();
            _state = null;
            _exited = true;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            fullPathHash = _state == null ? 0 : _state.StartsWith("#") ? int.Parse(_state.Substring(1)) : Hash(_state),
            normalizedTime = _normalizedTime,
        };

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => Behaviours().OfType<T>().ToArray();

        private StateMachineBehaviour[] Behaviours()
            => _behaviours ??= stateBehaviours.Where(b => b).Select(b => Instantiate(b)).ToArray();

        private void Enter(string state, float normalizedTime)
        {
            _state = state;
            _normalizedTime = normalizedTime;
            _exited = false;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in Behaviours())
            {
                b.OnStateEnter(this, info, 0);
            }
        }

        private void Update()
        {
            if (_exited)
            {
                return;
            }
            _normalizedTime += Time.deltaTime;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in Behaviours())
            {
                b.OnStateUpdate(this, info, 0);
            }
            _exited = _normalizedTime >= 1f;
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
