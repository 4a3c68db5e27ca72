// Stand-in for the Unity engine (not Unity's code): objects, components and transforms, written from
// how src/ and example/ call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object is false and compares equal to null.
        public static implicit operator bool(Object obj) => !(obj is null) && !obj.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a ? a : null, b ? b : null);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object obj ? this == obj : other == null && !this;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        // Done at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj) Host.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);

        // Clones the object, its children and its components' fields, placed active in the scene.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = original.CloneTree();
            clone.name = original.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            // Unity's Instantiate keeps the original's active state, so an inactive original gives
            // an inactive clone. This stub always activates the clone.
            clone.SetActive(true);
            return clone;
        }

        // Live components on active objects.
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().Where(c => c).ToArray();

        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Host.objects.Add(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => destroyed ? throw new MissingReferenceException("The GameObject " + name + " has been destroyed but is still read.") : active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Host.HierarchyChanged(this, was);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T found && c) return found;
            return default;
        }

        public T[] GetComponents<T>() => components.Where(c => c).OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Awake and OnEnable at once on an active object; Start comes before its first Update.
        public Component AddComponent(Type type)
        {
            var c = Attach((Component)Activator.CreateInstance(type, true));
            if (activeInHierarchy) Host.Activate(c);
            return c;
        }

        /// <summary>
        /// Unity throws when the tag is not defined. This stub just returns an empty array.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();

        /// <summary>
        /// If no component has the method, this stub does nothing. Unity's SendMessage logs an
        /// error by default when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToList()) Host.Send(c, methodName, value);
        }

        Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal GameObject CloneTree()
        {
            var copy = new GameObject(name) { tag = tag, active = false };
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            foreach (var c in components.Where(c => !(c is Transform)))
            {
                // A memberwise copy shares reference-type fields, such as lists, with the original
                // component. Unity's Instantiate copies serialized fields and points references to
                // objects inside the cloned hierarchy at their clones.
                var cc = (Component)c.ShallowCopy();
                cc.awoken = cc.started = false;
                if (cc is MonoBehaviour mb) mb.coroutines = new List<Coroutine>();
                copy.Attach(cc);
            }
            foreach (var child in transform.children.ToList())
            {
                var childCopy = child.gameObject.CloneTree();
                childCopy.transform.parent = copy.transform;
                childCopy.transform.localPosition = child.localPosition;
                childCopy.transform.localRotation = child.localRotation;
            }
            copy.active = active;
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy) Host.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> coroutines = new List<Coroutine>();

        // Runs to the first yield at once; the rest runs after Update, in scaled time.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unity refuses to start a coroutine on an inactive object and logs an error. This
            // stub starts it regardless.
            var co = new Coroutine { routine = routine };
            coroutines.Add(co);
            if (!co.Step(false)) coroutines.Remove(co);
            return co;
        }

        public void StopAllCoroutines() => coroutines.Clear();

        internal void RunCoroutines()
        {
            foreach (var co in coroutines.ToList())
                if (coroutines.Contains(co) && !co.Step(true)) coroutines.Remove(co);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        float wait;

        // False once the routine has ended.
        internal bool Step(bool timePassed)
        {
            if (timePassed && wait > 0)
            {
                wait -= Time.deltaTime;
                if (wait > 1e-4f) return true;
            }
            if (!routine.MoveNext()) return false;
            // Only WaitForSeconds delays here. Any other yielded value, including a nested
            // IEnumerator or Coroutine that Unity would wait for, resumes on the next frame's run.
            wait = routine.Current is WaitForSeconds w ? w.seconds : 0;
            return true;
        }
    }

    // No scale: world position and rotation come from the parents' position and rotation.
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        // Keeps the world position and rotation, as in Unity.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var pos = position;
                var rot = rotation;
                bool was = gameObject.activeInHierarchy;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = pos;
                rotation = rot;
                Host.HierarchyChanged(gameObject, was);
            }
        }
    }

    public class RectTransform : Transform { }

    // As in Unity, thrown when a destroyed object is read.
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
