// A stand-in for the Unity engine, which can't run here: objects, components, behaviours and
// their messages, scenes and the frame loop, with only the members that the game calls. Host does
// what Unity's editor and player do: it registers scenes, makes prefabs, takes key presses and
// runs frames.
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

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, GameObjectOf(original).transform.position, Quaternion.identity);
        }

        /** Clones the original's object with its components (fields copied) and children, then wakes it. */
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = GameObjectOf(original);
            GameObject copy = Clone(source);
            copy.transform.position = position;
            Host.Wake(copy);
            return (T)(original is GameObject ? copy : (Object)copy.components[source.components.IndexOf((Component)(Object)original)]);
        }

        public static void Destroy(GameObject gameObject)
        {
            // Removes the object at once and sends no OnDestroy; Unity destroys it after the
            // current Update loop.
            Host.Unlist(gameObject);
        }

        public static void DontDestroyOnLoad(GameObject target)
        {
            target.kept = true;
        }

        /** The components of type T on the active objects of the scene. */
        public static T[] FindObjectsOfType<T>()
        {
            return Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        private static GameObject GameObjectOf(Object original)
        {
            return original as GameObject ?? ((Component)original).gameObject;
        }

        private static GameObject Clone(GameObject source)
        {
            GameObject copy = new GameObject(source.name);
            copy.SetActive(source.activeSelf);
            copy.transform.position = source.transform.position;
            foreach (Component component in source.components)
            {
                Component clone = (Component)Activator.CreateInstance(component.GetType());
                for (Type type = component.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // A shallow copy: references to the original's own objects are kept, where
                        // Unity points them at the clones.
                        field.SetValue(clone, field.GetValue(component));
                    }
                }
                copy.Add(clone);
            }
            foreach (Transform child in source.transform.children)
            {
                Clone(child.gameObject).transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool live;
        internal bool kept;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            Host.objects.Add(this);
            live = true;
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Activating wakes nothing until the next frame here; Unity sends Awake as soon as the
            // object first becomes active.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Add(component);
            return component;
        }

        internal void Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.components.OfType<T>().Concat(transform.children.SelectMany(child => child.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class Transform : Component
    {
        private Vector3 localPosition;
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // Parent position only, with no rotation or scale, unlike Unity.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        /** Keeps the world position, as Unity does by default. */
        public void SetParent(Transform newParent)
        {
            Vector3 p = position;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            position = p;
        }
    }

    public class MonoBehaviour : Component
    {
        private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal bool awake;
        internal bool started;
        private List<IEnumerator> coroutines = new List<IEnumerator>();
        private List<(float time, string methodName)> invokes = new List<(float, string)>();

        /** Runs the routine to its first yield; each later frame runs it on to the next. */
        public void StartCoroutine(IEnumerator routine)
        {
            // Any yielded value waits one frame here; Unity honours WaitForSeconds and other yield
            // instructions.
            if (routine.MoveNext())
            {
                coroutines.Add(routine);
            }
        }

        /** Calls the method after the given seconds of scaled time. */
        public void Invoke(string methodName, float time)
        {
            invokes.Add((Time.time + time, methodName));
        }

        internal void Tick()
        {
            coroutines.RemoveAll(routine => !routine.MoveNext());
            foreach ((float time, string methodName) invoke in invokes.ToArray())
            {
                if (Time.time >= invoke.time)
                {
                    invokes.Remove(invoke);
                    Send(invoke.methodName);
                }
            }
        }

        /** Calls the most derived class's own method of that name, private ones too, if there is one. */
        internal void Send(string message)
        {
            if (!methods.TryGetValue((GetType(), message), out MethodInfo method))
            {
                for (Type type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(GetType(), message)] = method;
            }
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    /** What Unity's editor and player do for the game: scenes, prefabs, input and the frame loop. */
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        private static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static float fixedTime;

        /** The name of the scene loaded last. */
        public static string scene;

        /** Registers the builder that makes a scene's objects and sets their fields. */
        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /** Makes the object a prefab: in no scene, never sent messages, only cloned. */
        public static void Prefab(GameObject gameObject)
        {
            Unlist(gameObject);
        }

        /** Puts the key down or up from the next frame. */
        public static void Press(KeyCode key)
        {
            Input.pendingDown.Add(key);
        }

        public static void Release(KeyCode key)
        {
            Input.pendingUp.Add(key);
        }

        /** Starts afresh, as a new run of the program: no objects, time and input anew, saved values read again. */
        public static void Restart()
        {
            objects.ForEach(o => o.live = false);
            objects.Clear();
            fixedTime = 0f;
            Time.time = 0f;
            Time.timeScale = 1f;
            Input.pendingDown.Clear();
            Input.pendingUp.Clear();
            PlayerPrefs.values = null;
        }

        /** One frame of 1/60 s: FixedUpdate every 0.02 s of scaled time, then Update, coroutines and Invokes, LateUpdate. */
        public static void RunFrame()
        {
            Time.unscaledDeltaTime = 1f / 60f;
            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.NextFrame();
            for (fixedTime += Time.deltaTime; fixedTime >= 0.02f; fixedTime -= 0.02f)
            {
                Each(behaviour => behaviour.Send("FixedUpdate"));
            }
            Each(behaviour => behaviour.Send("Update"));
            Each(behaviour => behaviour.Tick());
            Each(behaviour => behaviour.Send("LateUpdate"));
        }

        /** The old scene's objects go, but those kept by DontDestroyOnLoad; the named scene's are made and woken. */
        internal static void Load(string name)
        {
            objects.Where(o => !o.kept && o.transform.parent == null).ToList().ForEach(Unlist);
            scene = name;
            scenes[name]();
            objects.ToList().ForEach(Wake);
        }

        internal static void Unlist(GameObject gameObject)
        {
            gameObject.live = false;
            objects.Remove(gameObject);
            gameObject.transform.children.ForEach(child => Unlist(child.gameObject));
        }

        /** Awake, once, for the behaviours of an active object and its children. */
        internal static void Wake(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (gameObject.live && gameObject.activeInHierarchy && !behaviour.awake)
                {
                    behaviour.awake = true;
                    behaviour.Send("Awake");
                }
            }
            gameObject.transform.children.ForEach(child => Wake(child.gameObject));
        }

        /** Sends to each behaviour of the active objects, waking and starting it first where that is due. */
        private static void Each(Action<MonoBehaviour> action)
        {
            foreach (GameObject gameObject in objects.ToList())
            {
                Wake(gameObject);
                foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (gameObject.live && gameObject.activeInHierarchy && !behaviour.started)
                    {
                        behaviour.started = true;
                        behaviour.Send("Start");
                    }
                    if (gameObject.live && gameObject.activeInHierarchy)
                    {
                        action(behaviour);
                    }
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            // Loads at once, inside the call; Unity completes the load in the next frame.
            Host.Load(sceneName);
        }
    }
}
