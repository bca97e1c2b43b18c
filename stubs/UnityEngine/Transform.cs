// Stand-in for the Unity engine's Transform: parent and ordered children, positions (world =
// parent's position + localPosition, scale and rotation not applied) and FindChild, which makes a
// missing child as a blank object (the prefab that held it is not shipped).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Transform : Component
	{
		internal Transform parentRaw;
		internal List<Transform> ChildList = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Vector3 position
		{
			get { return parentRaw == null ? localPosition : parentRaw.position + localPosition; }
			set { localPosition = parentRaw == null ? value : value - parentRaw.position; }
		}

		/// <summary>
		/// Reparenting keeps the world position (as Unity does), appends to the new parent's
		/// children and switches the subtree's active state, firing OnEnable / OnDisable.
		/// </summary>
		public Transform parent
		{
			get { return parentRaw; }
			set
			{
				if (value == parentRaw) return;
				for (Transform t = value; t != null; t = t.parentRaw)
					if (t == this) return;
				Vector3 lWorld = position;
				SetParentRaw(value);
				position = lWorld;
				gameObject.SyncTree();
			}
		}

		internal void SetParentRaw(Transform value)
		{
			if (parentRaw != null) parentRaw.ChildList.Remove(this);
			parentRaw = value;
			if (value != null) value.ChildList.Add(this);
		}

		public int childCount { get { return ChildList.Count; } }

		public Transform GetChild(int index) { return ChildList[index]; }

		/// <summary>
		/// Walks "a/b/c", each segment a direct child by name; a missing one is made as a blank child
		/// with its parent's layer.
		/// </summary>
		public Transform FindChild(string path)
		{
			Transform lCurrent = this;
			foreach (string lName in path.Split('/'))
			{
				Transform lNext = null;
				foreach (Transform t in lCurrent.ChildList)
					if (t.name == lName) { lNext = t; break; }
				if (lNext == null)
				{
					GameObject lMade = new GameObject(lName, lCurrent.gameObject.isAsset);
					lMade.layer = lCurrent.gameObject.layer;
					lMade.transform.SetParentRaw(lCurrent);
					lMade.SyncTree();
					lNext = lMade.transform;
				}
				lCurrent = lNext;
			}
			return lCurrent;
		}

		/// <summary>Rotation is not modelled beyond keeping the angles (degrees).</summary>
		public void RotateAroundLocal(Vector3 axis, float angle)
		{
			localEulerAngles += axis * (angle * Mathf.Rad2Deg);
		}
	}
}
