// Stand-in for the Unity engine: the base of engine objects; as in Unity, a destroyed object compares equal to null.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		internal bool destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Destruction happens at once here, components and children included; Unity delays Destroy
		/// until after the current frame's Update loop.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj != null) obj.Destroyed();
		}
		internal virtual void Destroyed() { destroyed = true; }

		/// <summary>Copies the object with its components and children, as a prefab instance.</summary>
		public static GameObject Instantiate(GameObject original)
		{
			// Unlike Unity, the copies get no Awake call.
			GameObject copy = new GameObject(original.name + "(Clone)");
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localScale = original.transform.localScale;
			foreach (Component c in original.components)
			{
				if (c is Transform) continue;
				Component clone = c.Copy();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			foreach (Transform child in original.transform.children)
			{
				Instantiate(child.gameObject).transform.SetParent(copy.transform);
			}
			return copy;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject obj in GameObject.all)
			{
				foreach (Component c in obj.components) { if (c is T t) found.Add(t); }
			}
			return found.ToArray();
		}
	}
}
