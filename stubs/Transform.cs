// Stand-in for the Unity engine: local position, scale and rotation under a parent. World space is not kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get { return _parent; } set { SetParent(value); } }

		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			if ((object)_parent != null) _parent.children.Remove(this);
			_parent = parent;
			if ((object)parent != null) parent.children.Add(this);
		}
	}
}
