// Stand-in for the Unity engine: a named object holding a transform and its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public Transform transform;
		public bool activeSelf = true;

		/// <summary>Naming typeof(RectTransform) gives the object a RectTransform, as UI objects have.</summary>
		public GameObject(string name = "New Game Object", params Type[] types)
		{
			this.name = name;
			transform = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			transform.gameObject = this;
			components.Add(transform);
			all.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			c.Call("Awake");
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components) { if (c is T t) return t; }
			return null;
		}

		/// <summary>
		/// Children are collected whether active or not; Unity's GetComponentsInChildren without
		/// includeInactive skips inactive objects.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			Collect(found);
			return found.ToArray();
		}

		void Collect<T>(List<T> found) where T : Component
		{
			foreach (Component c in components) { if (c is T t) found.Add(t); }
			foreach (Transform child in transform.children) { child.gameObject.Collect(found); }
		}

		/// <summary>
		/// Only sets the flag; Unity also runs OnEnable or OnDisable.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }

		internal override void Destroyed()
		{
			base.Destroyed();
			all.Remove(this);
			foreach (Component c in components.ToArray()) { c.Destroyed(); }
			foreach (Transform child in transform.children.ToArray()) { child.gameObject.Destroyed(); }
			transform.SetParent(null);
		}
	}
}
