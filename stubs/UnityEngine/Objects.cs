// Stand-in for Unity's engine, not Unity itself: objects, components and scene loading, enough for
// a host to build a level and load TalbeVio's plug-in into it. The game's own UnityEngine assembly
// replaces it.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private bool destroyed;
        public virtual string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object x, Object y) =>
            x is null || x.destroyed ? y is null || y.destroyed : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is not GameObject gameObject) return;
            GameObject.live.Remove(gameObject);
            foreach (Component component in gameObject.components) component.Send("OnDestroy");
        }

        /// <summary>The components of every live GameObject that are of type T.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.live.SelectMany(gameObject => gameObject.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> live = new();
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            live.Add(this);
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        /// <summary>Attaches a new T and, as Unity does, calls its Awake.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            component.Send("Awake");
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        // Unity calls message methods such as Awake by name, whatever their access.
        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                     ?.Invoke(this, null);
    }

    public sealed class Transform : Component
    {
        public Transform parent { get; set; }
    }

    public class MonoBehaviour : Component { }

    public class Renderer : Component
    {
        private Material own;
        // Each renderer has a material of its own.
        public Material material { get => own ??= new Material(); set => own = value; }
    }

    public sealed class Material : Object
    {
        public Texture mainTexture { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>The live objects stand for the loaded scene's contents.</summary>
        public static void LoadScene(string sceneName) =>
            sceneLoaded?.Invoke(new Scene(), LoadSceneMode.Single);
    }
}
