// Stand-in for the Unity engine: objects, components and transforms, with only the members the game's scripts and the example call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    public class Object {

        public string name;

        public static void Destroy(Object obj) {
            // Unity accepts any Object, a component included; this stub casts to GameObject, so
            // anything else throws.
            Engine.destroyed.Add((GameObject)obj);
        }
    }

    public class GameObject : Object {

        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public int layer;

        public GameObject(string name, params Type[] components) {
            this.name = name;
            // Unity adds every listed component type; this stub uses the list only to choose a
            // RectTransform.
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf {
            get { return active; }
        }

        public bool activeInHierarchy {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            // Unity also runs OnEnable and OnDisable on the object's scripts; this stub only
            // stores the flag.
            active = value;
        }

        public T AddComponent<T>() where T : Component, new() {
            return (T)Attach(new T());
        }

        private Component Attach(Component component) {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class {
            foreach (var component in components) {
                if (component is T found)
                    return found;
            }
            return null;
        }
    }

    public class Component : Object {

        public GameObject gameObject { get; internal set; }

        public Transform transform {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : class {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component {

        internal bool started;

        public void StartCoroutine(IEnumerator routine) {
            Engine.Resume(routine);
        }
    }

    public class Transform : Component, IEnumerable {

        private readonly List<Transform> children = new List<Transform>();

        public Vector3 position;
        public Quaternion rotation;

        public Transform parent { get; private set; }

        public int childCount {
            get { return children.Count; }
        }

        public Transform GetChild(int index) {
            return children[index];
        }

        public void SetParent(Transform parent) {
            if (this.parent != null)
                this.parent.children.Remove(this);
            this.parent = parent;
            if (parent != null)
                parent.children.Add(this);
        }

        public IEnumerator GetEnumerator() {
            return children.GetEnumerator();
        }
    }

    public class RectTransform : Transform {

        public Vector2 sizeDelta;
    }
}
