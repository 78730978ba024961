// Stand-in for the Unity engine: a part attached to a GameObject; Awake, Start, Update and OnDestroy are found by name.
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

		internal Component Copy() { return (Component)MemberwiseClone(); }

		internal void Call(string message)
		{
			MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			if (m != null) m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		internal override void Destroyed()
		{
			base.Destroyed();
			gameObject.components.Remove(this);
			Call("OnDestroy");
		}
	}
}
