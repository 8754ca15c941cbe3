// Stand-in for the Unity engine (UnityEngine, with the Addressables package), which can't be had here: a
// plain object hierarchy in memory, with only the members that the plug-in calls and that the example needs
// to play the game. Nothing is rendered: every asset is a blank placeholder that carries only its name.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        internal static T Blank<T>(string name) where T : Object, new()
        {
            return new T { name = name };
        }

        /// <summary>
        /// Runs the object's message method (Awake, Start), private or not, as Unity does.
        /// </summary>
        internal static void SendMessage(Object target, string message)
        {
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        /// Adds the component and runs its Start, as Unity does for a loaded plug-in.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            SendMessage(component, "Start");
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// This object's components and its children's, in hierarchy order; inactive objects only when asked for.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectComponents(found, includeInactive);
            return found.ToArray();
        }

        private void CollectComponents<T>(List<T> found, bool includeInactive)
        {
            if (!activeSelf && !includeInactive)
            {
                return;
            }
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children)
            {
                child.gameObject.CollectComponents(found, includeInactive);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        private Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Creates the instance and runs its Awake, private or not, as Unity does.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            T instance = new T();
            SendMessage(instance, "Awake");
            return instance;
        }
    }

    public class Renderer : Component
    {
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
    }

    public class AssetBundle : Object
    {
        private Stream stream;

        /// <summary>
        /// Opens a placeholder bundle: the names of its assets, one a line. As in Unity, the assets are read
        /// from the stream when they are loaded, so the stream must stay open as long as the bundle is used.
        /// </summary>
        public static AssetBundle LoadFromStream(Stream stream)
        {
            return new AssetBundle { stream = stream };
        }

        /// <summary>
        /// The named blank asset, or null when the bundle lacks it, as Unity does.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object, new()
        {
            stream.Position = 0;
            string text = new StreamReader(stream, System.Text.Encoding.UTF8, false, 1024, true).ReadToEnd();
            return text.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries).Contains(name) ? Blank<T>(name) : null;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The game's resource at the path, as a blank placeholder named by its path.
        /// </summary>
        public static T Load<T>(string path) where T : Object, new()
        {
            return Object.Blank<T>(path);
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>
        /// The game's asset at the key, as a blank placeholder named by its key.
        /// </summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object, new()
        {
            return new AsyncOperationHandle<T>(Object.Blank<T>(key.ToString()));
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T>
    {
        private readonly T result;

        public AsyncOperationHandle(T result)
        {
            this.result = result;
        }

        public T WaitForCompletion()
        {
            return result;
        }
    }
}
