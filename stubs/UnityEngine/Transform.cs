// Stand-in for the Unity engine: Transform (hierarchy and world/local position, rotation, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

		// World values compose the parents' translation, rotation and scale (no shear: lossy as in the engine).
		public Vector3 position
		{
			get => parentTr == null ? localPosition : parentTr.ToWorld(localPosition);
			set => localPosition = parentTr == null ? value : parentTr.ToLocal(value);
		}

		public Quaternion rotation
		{
			get => parentTr == null ? localRotation : parentTr.rotation * localRotation;
			set => localRotation = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value;
		}

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		public Vector3 localEulerAngles
		{
			get => localRotation.eulerAngles;
			set => localRotation = Quaternion.Euler(value);
		}

		Vector3 LossyScale => parentTr == null ? localScale : Mul(parentTr.LossyScale, localScale);
		Vector3 ToWorld(Vector3 p) => position + rotation * Mul(LossyScale, p);
		Vector3 ToLocal(Vector3 w) => Div(Quaternion.Inverse(rotation) * (w - position), LossyScale);
		static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

		public Vector3 up => rotation * new Vector3(0, 1, 0);
		public Vector3 right => rotation * new Vector3(1, 0, 0);

		public Transform parent
		{
			get => parentTr;
			set => SetParent(value, true);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTr != null) t = t.parentTr;
				return t;
			}
		}

		public int childCount => children.Count;
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentTr)) return;
			Vector3 pos = position, scale = LossyScale;
			Quaternion rot = rotation;
			Attach(p);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScale = p == null ? scale : Div(scale, p.LossyScale);
			}
			Engine.Sync(go);
		}

		// Links into the hierarchy without keeping world values or running life cycle calls.
		internal void Attach(Transform p)
		{
			parentTr?.children.Remove(this);
			parentTr = p;
			p?.children.Add(this);
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t.children.Find(c => c.go.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public void Translate(Vector3 translation) => position += rotation * translation;

		public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
	}
}
