// Stand-in for the engine's Transform: hierarchy and local/world pose.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Stores local position, rotation and scale, and works out world values by walking up through
	/// the parents. Any pose or parent change bumps the shared version. SetParent can keep the
	/// world pose, and it refreshes the subtree when the move changes whether the object is active.
	/// </summary>
	public class Transform : Component
	{
		/// <summary>Bumped on every pose or hierarchy change; colliders cache their bounds against it.</summary>
		internal static int version;
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get => lp; set { lp = value; version++; } }
		public Quaternion localRotation { get => lr; set { lr = value.Norm(); version++; } }
		public Vector3 localScale { get => ls; set { ls = value; version++; } }

		public Vector3 position
		{
			get => parentT == null ? lp : parentT.TransformPoint(lp);
			set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT == null ? lr : parentT.rotation * lr;
			set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = lp + lr * Vector3.Scale(ls, p);
			return parentT == null ? q : parentT.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = parentT == null ? p : parentT.InverseTransformPoint(p);
			q = Quaternion.Inverse(lr) * (q - lp);
			return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

		public Transform parent { get => parentT; set => SetParent(value, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT) return;
			Vector3 wp = position, sc = lossyScale;
			Quaternion wr = rotation;
			bool wasActive = go.activeInHierarchy;
			DetachFromParent();
			AttachTo(p);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(sc.x, ps.x), Div(sc.y, ps.y), Div(sc.z, ps.z));
			}
			if (wasActive != go.activeInHierarchy) Engine.RefreshTree(this);
		}

		internal void AttachTo(Transform p)
		{
			parentT = p;
			if (p != null) p.children.Add(this);
			version++;
		}

		internal void DetachFromParent()
		{
			if (parentT != null) parentT.children.Remove(this);
			parentT = null;
			version++;
		}
	}
}
