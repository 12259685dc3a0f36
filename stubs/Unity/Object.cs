// Stand-in for the Unity engine: objects, components, the transform hierarchy, SendMessage and
// object lookup, with the engine's rules for inactive objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public class Object
    {
        internal bool destroyed;

        public string name { get; set; } = "";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            // Only the same reference counts as equal here, so a destroyed object does not equal
            // null through Equals, unlike Unity, whose Equals treats a destroyed object as null.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Only the name is returned here, unlike Unity, which appends the type in brackets.
            return name;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectOfType<T>(false);
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            foreach (GameObject gameObject in GameObject.all)
            {
                if (!includeInactive && !gameObject.activeInHierarchy)
                {
                    continue;
                }
                // Only components are searched, so asking for GameObject itself never finds
                // anything here, unlike Unity.
                T found = gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static T FindAnyObjectByType<T>() where T : Object
        {
            return FindObjectOfType<T>(false);
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInParent<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public Transform transform { get; }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// A name left out gives "GameObject" here, unlike Unity, which names the object "New Game
        /// Object".
        /// </summary>
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every object gets a RectTransform here, unlike Unity, which gives a new GameObject a
            // plain Transform.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            all.Add(this);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == active)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy)
            {
                Frames.Activated(this);
            }
            else if (wasActive && !activeInHierarchy)
            {
                Frames.Deactivated(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            component.name = name;
            Serialization.FillFields(component);
            // No DisallowMultipleComponent check is made, unlike Unity, which refuses a second
            // such component and returns null.
            components.Add(component);
            if (activeInHierarchy)
            {
                Frames.Awaken(component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, found, includeInactive, true);
            return found.ToArray();
        }

        static void Collect<T>(GameObject gameObject, List<T> found, bool includeInactive, bool root)
        {
            if (!root && !includeInactive && !gameObject.activeInHierarchy)
            {
                return;
            }
            found.AddRange(gameObject.components.OfType<T>());
            foreach (Transform child in gameObject.transform.children)
            {
                Collect(child.gameObject, found, includeInactive, false);
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component component in components.ToArray())
            {
                MethodInfo method = FindMethod(component.GetType(), methodName, value);
                if (method == null)
                {
                    continue;
                }
                received = true;
                object[] arguments = method.GetParameters().Length == 0 ? null : new object[] { value };
                object result;
                try
                {
                    result = method.Invoke(component, arguments);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
                if (result is IEnumerator routine && component is MonoBehaviour behaviour)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
            }
        }

        static MethodInfo FindMethod(Type type, string methodName, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo withoutParameter = null;
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != methodName)
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length == 1 && value != null && parameters[0].ParameterType.IsInstanceOfType(value))
                    {
                        return method;
                    }
                    if (parameters.Length == 0 && withoutParameter == null)
                    {
                        withoutParameter = method;
                    }
                }
            }
            return withoutParameter;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Transform parent
        {
            get { return parentTransform; }
        }

        public Vector3 position
        {
            // Parents' scale and their x and y angles play no part in world position here, unlike
            // Unity, where the whole parent transform applies.
            get { return parentTransform == null ? localPosition : parentTransform.position + Turn(localPosition, parentTransform.eulerAngles.z); }
            set { localPosition = parentTransform == null ? value : Turn(value - parentTransform.position, -parentTransform.eulerAngles.z); }
        }

        static Vector3 Turn(Vector3 vector, float degrees)
        {
            double radians = degrees * Math.PI / 180.0;
            float cos = (float)Math.Cos(radians);
            float sin = (float)Math.Sin(radians);
            return new Vector3(vector.x * cos - vector.y * sin, vector.x * sin + vector.y * cos, vector.z);
        }

        public Vector3 eulerAngles
        {
            get
            {
                float z = localEulerAngles.z + (parentTransform == null ? 0 : parentTransform.eulerAngles.z);
                // Only the z angle is kept and x and y always read 0, with no setter, unlike
                // Unity, which reports and sets all three.
                return new Vector3(0, 0, ((z % 360) + 360) % 360);
            }
        }

        public Vector3 up
        {
            get
            {
                double radians = eulerAngles.z * Math.PI / 180.0;
                return new Vector3((float)-Math.Sin(radians), (float)Math.Cos(radians), 0);
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            // Only the world position is kept, while local angles and scale stay as they were,
            // unlike Unity's SetParent, which by default keeps world rotation and scale as well.
            position = world;
            if (!wasActive && gameObject.activeInHierarchy)
            {
                Frames.Activated(gameObject);
            }
            else if (wasActive && !gameObject.activeInHierarchy)
            {
                Frames.Deactivated(gameObject);
            }
        }

        public void SetAsFirstSibling()
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Insert(0, this);
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localEulerAngles = localEulerAngles + new Vector3(xAngle, yAngle, zAngle);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    /// <summary>
    /// Screen-space UI rectangle centred on its position; anchoredPosition is the local position.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Bounds
    {
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            // The centre is dropped here, unlike Unity, which stores it.
            this.size = size;
        }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector3 centre = rect.position;
            Vector2 size = new Vector2(rect.sizeDelta.x * WorldScale(rect).x, rect.sizeDelta.y * WorldScale(rect).y);
            // Rotation of the rectangle is not considered here, unlike Unity.
            return Math.Abs(screenPoint.x - centre.x) <= size.x / 2 && Math.Abs(screenPoint.y - centre.y) <= size.y / 2;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera, rotation and scale are ignored and true is always returned, unlike
            // Unity, which maps the point into the rectangle's local space and can return false.
            localPoint = new Vector2(screenPoint.x - rect.position.x, screenPoint.y - rect.position.y);
            return true;
        }

        internal static Vector3 WorldScale(Transform transform)
        {
            Vector3 scale = Vector3.one;
            for (Transform t = transform; t != null; t = t.parent)
            {
                scale = new Vector3(scale.x * t.localScale.x, scale.y * t.localScale.y, 1);
            }
            return scale;
        }
    }

    public class Camera : Behaviour
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
