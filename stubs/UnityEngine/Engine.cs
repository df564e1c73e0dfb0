// Stand-in for the Unity engine: the part the Unity player runs (scenes, the frame loop, coroutines, deferred Destroy),
// with the few calls its host (the example, the tests) makes to register scenes, click and step frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    public static class Engine {

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        /// <summary>
        /// Coroutines are kept here apart from their objects, so they keep running after their
        /// GameObject is destroyed or deactivated, unlike Unity, which stops them.
        /// </summary>
        private static readonly List<KeyValuePair<IEnumerator, float>> routines = new List<KeyValuePair<IEnumerator, float>>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string nextScene;
        private static float time;

        public static readonly List<string> Log = new List<string>();

        public static bool Running { get; internal set; }

        public static void RegisterScene(string name, Action build) {
            scenes[name] = build;
        }

        public static void LoadScene(string name) {
            objects.Clear();
            destroyed.Clear();
            routines.Clear();
            nextScene = null;
            Running = true;
            scenes[name]();
        }

        public static void Click(Vector3 screenPosition) {
            Input.mousePosition = screenPosition;
            Input.buttonDown = true;
        }

        public static void Step() {
            time += Time.deltaTime;
            var behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started)) {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours) {
                if (behaviour.gameObject.activeInHierarchy)
                    Call(behaviour, "Update");
            }
            var due = routines.Where(r => r.Value <= time).ToList();
            routines.RemoveAll(r => r.Value <= time);
            foreach (var routine in due)
                Resume(routine.Key);

            Input.buttonDown = false;
            var dead = new HashSet<GameObject>();
            foreach (var gameObject in destroyed) {
                gameObject.transform.SetParent(null);
                Collect(gameObject, dead);
            }
            destroyed.Clear();
            objects.RemoveAll(dead.Contains);
            if (nextScene != null)
                LoadScene(nextScene);
        }

        internal static void Resume(IEnumerator routine) {
            if (!routine.MoveNext())
                return;
            // Any yielded value other than WaitForSeconds resumes the routine on the next step,
            // unlike Unity, where yielding a coroutine waits until that coroutine finishes.
            var wait = routine.Current as WaitForSeconds;
            routines.Add(new KeyValuePair<IEnumerator, float>(routine, time + (wait == null ? 0 : wait.seconds)));
        }

        private static void Collect(GameObject gameObject, HashSet<GameObject> dead) {
            dead.Add(gameObject);
            foreach (Transform child in gameObject.transform)
                Collect(child.gameObject, dead);
        }

        private static void Call(MonoBehaviour behaviour, string name) {
            var method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method != null)
                method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
