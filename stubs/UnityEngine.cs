// Stand-in for the Unity engine, which is not rebuilt here: only the members src/ calls, plus what
// the engine's part (example/ and tests/) needs to make objects, start them and load a scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // Live scene objects. An object made before a scene load and not kept stands as an asset:
        // it can still be instantiated, but Find no longer sees it.
        internal static readonly List<Object> sceneObjects = new List<Object>();
        internal bool keptOnLoad;

        public string name { get; set; }

        public static Object Instantiate(Object original)
        {
            GameObject source = (GameObject)original;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.transform.position = source.transform.position;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            return copy;
        }

        public static void Destroy(Object obj)
        {
            sceneObjects.Remove(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            target.keptOnLoad = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public class Camera : Behaviour { }

    public class GUIText : Behaviour
    {
        public string text { get; set; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            sceneObjects.Add(this);
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            return sceneObjects.OfType<GameObject>().FirstOrDefault(o => o.name == name);
        }

        // Calls the named method, public or not, on every component, as the engine calls Start.
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToList())
            {
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null) method.Invoke(component, null);
            }
        }
    }

    public static class Application
    {
        private static string persistentPath;

        public static string dataPath { get; set; }

        // The folder exists once set, as the engine makes it.
        public static string persistentDataPath
        {
            get { return persistentPath; }
            set { Directory.CreateDirectory(value); persistentPath = value; }
        }
    }

    // Reads a package asset, jar:file://<dataPath>!/assets/<file>, from the folder <dataPath>/assets/.
    public class WWW
    {
        public WWW(string url)
        {
            bytes = File.ReadAllBytes(url.Replace("jar:file://", string.Empty).Replace("!/", "/"));
            isDone = true;
        }

        public bool isDone { get; }
        public byte[] bytes { get; }
    }

    // Kept in memory only.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static string GetString(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Drops every object that is not kept; the engine's part then builds the scene's objects.
        public static void LoadScene(string sceneName)
        {
            Object.sceneObjects.RemoveAll(o => !o.keptOnLoad);
        }
    }
}
