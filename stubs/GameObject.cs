// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour, used so the game builds and runs without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal Transform transform_;
        bool activeSelf_ = true;

        public int layer { get; set; }
        /// <summary>
        /// Any string is kept here; Unity throws when a tag missing from the project's tag list is
        /// assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            Registry.Register(this);
            transform_ = new Transform();
            Attach(transform_);
        }

        void Attach(Component c)
        {
            c.gameObject_ = this;
            components.Add(c);
            Registry.Register(c);
        }

        public Transform transform
        {
            get { return transform_; }
        }

        public bool activeSelf
        {
            get { return activeSelf_; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelf_ || destroyed)
                    return false;
                Transform parent = transform_.parent_;
                return (object)parent == null || parent.gameObject_.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            // Only sets the flag; Unity also calls OnEnable or OnDisable on the object's
            // behaviours, which this stub never does.
            activeSelf_ = value;
        }

        public T AddComponent<T>() where T : Component
        {
            if (typeof(T) == typeof(Transform))
                return (T)(Component)transform_;
            T c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    return t;
            return default(T);
        }

        // This object and its descendants, active in the hierarchy only, depth first.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.components)
                if (c is T t && !c.destroyed)
                    found.Add(t);
            foreach (Transform child in go.transform_.children)
                Collect(child.gameObject_, found);
        }
    }

    public class Component : Object
    {
        internal GameObject gameObject_;
        internal bool started;

        public GameObject gameObject
        {
            get { return gameObject_; }
        }

        public Transform transform
        {
            get { return gameObject_.transform_; }
        }

        public string tag
        {
            get { return gameObject_.tag; }
            set { gameObject_.tag = value; }
        }

        internal override string GetName()
        {
            return (object)gameObject_ != null ? gameObject_.name : base.GetName();
        }

        internal override void SetName(string value)
        {
            if ((object)gameObject_ != null)
                gameObject_.name = value;
            else
                base.SetName(value);
        }

        public T GetComponent<T>()
        {
            return gameObject_.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject_.GetComponentsInChildren<T>();
        }
    }

    /// <summary>
    /// Empty here: Unity's Behaviour has an enabled flag, so behaviours here can't be disabled one
    /// by one.
    /// </summary>
    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }
}
