// A stand-in for the Unity engine: objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original)
        {
            return Engine.Instantiate(original, original.transform.position);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The rotation argument is ignored here, unlike Unity, which gives the copy that
            // rotation.
            return Engine.Instantiate(original, position);
        }

        public static void Destroy(GameObject obj)
        {
            Engine.Destroy(obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public string tag { get; set; } = "Untagged";

        public Transform transform { get; }

        // A new object stands in the scene, as in Unity; Engine.MakePrefab takes it out.
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.roots.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            return Engine.SceneObjects().FirstOrDefault(o => o.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public bool CompareTag(string tag)
        {
            return gameObject.tag == tag;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        // Instantiate's copy: every field value, on the copied object.
        internal virtual Component CopyTo(GameObject copy)
        {
            var component = (Component)MemberwiseClone();
            component.gameObject = copy;
            return component;
        }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public Vector3 eulerAngles { get; set; }

        // A child's position follows its parent's.
        public Vector3 position
        {
            // Only the parent's position is added here; in Unity the parent's rotation and scale
            // also shape a child's world position.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                Engine.roots.Remove(gameObject);
                parentTransform?.children.Remove(this);
                parentTransform = value;
                // A null parent throws here, unlike Unity, where it moves the object back to the
                // scene root.
                value.children.Add(this);
                position = world;
            }
        }

        public int childCount => children.Count;

        public Transform Find(string name)
        {
            // Matches only direct children by exact name, unlike Unity, which also accepts a
            // slash-separated path.
            return children.FirstOrDefault(c => c.name == name);
        }

        // In its own space, as Unity's default: the move turns with the object's rotation about z.
        public void Translate(float x, float y, float z)
        {
            double angle = eulerAngles.z * System.Math.PI / 180.0;
            float cos = (float)System.Math.Cos(angle), sin = (float)System.Math.Sin(angle);
            Translate(x * cos - y * sin, x * sin + y * cos, z, Space.World);
        }

        public void Translate(float x, float y, float z, Space relativeTo)
        {
            position += new Vector3(x, y, z);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            eulerAngles += new Vector3(xAngle, yAngle, zAngle);
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }

        // Messages are found by name, private ones included, as Unity does.
        internal void Send(string message, params object[] args)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal override Component CopyTo(GameObject copy)
        {
            var behaviour = (MonoBehaviour)base.CopyTo(copy);
            behaviour.awoken = false;
            behaviour.started = false;
            return behaviour;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
