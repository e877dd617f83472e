// Stand-in for UnityEngine (Unity is not on this machine): position, rotation and scale of an
// object, and the parent/child hierarchy of the scene.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Position, rotation, scale and the parent/child tree. World values are composed from the parents.</summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return this.parentValue; }
			set { this.SetParent(value, true); }
		}

		public int childCount
		{
			get { return this.children.Count; }
		}

		public Vector3 localEulerAngles
		{
			get { return this.localRotation.eulerAngles; }
			set { this.localRotation = Quaternion.Euler(value); }
		}

		public Quaternion rotation
		{
			get { return this.parentValue == null ? this.localRotation : this.parentValue.rotation * this.localRotation; }
			set { this.localRotation = this.parentValue == null ? value : Quaternion.Inverse(this.parentValue.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return this.rotation.eulerAngles; }
			set { this.rotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return this.parentValue == null ? this.localPosition : this.parentValue.TransformPoint(this.localPosition); }
			set { this.localPosition = this.parentValue == null ? value : this.parentValue.InverseTransformPoint(value); }
		}

		public Vector3 lossyScale
		{
			get { return this.parentValue == null ? this.localScale : Vector3.Scale(this.parentValue.lossyScale, this.localScale); }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			return this.position + this.rotation * Vector3.Scale(this.lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = Quaternion.Inverse(this.rotation) * (point - this.position);
			Vector3 s = this.lossyScale;
			return new Vector3(s.x == 0 ? 0 : p.x / s.x, s.y == 0 ? 0 : p.y / s.y, s.z == 0 ? 0 : p.z / s.z);
		}

		public void SetParent(Transform parent)
		{
			this.SetParent(parent, true);
		}

		/// <summary>Moves this object under another (null: to the scene root); worldPositionStays keeps its world place.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == this.parentValue)
			{
				return;
			}
			Vector3 worldPosition = this.position;
			Quaternion worldRotation = this.rotation;
			Vector3 worldScale = this.lossyScale;
			if (this.parentValue != null)
			{
				Engine.RemoveRef(this.parentValue.children, this);
			}
			else
			{
				Engine.RemoveRef(Engine.roots, this.gameObject);
			}
			this.parentValue = parent;
			if (parent != null)
			{
				parent.children.Add(this);
				this.SetInScene(parent.gameObject.inScene);
			}
			else if (this.gameObject.inScene)
			{
				Engine.roots.Add(this.gameObject);
			}
			if (worldPositionStays)
			{
				this.position = worldPosition;
				this.rotation = worldRotation;
				Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
				this.localScale = new Vector3(
					parentScale.x == 0 ? 0 : worldScale.x / parentScale.x,
					parentScale.y == 0 ? 0 : worldScale.y / parentScale.y,
					parentScale.z == 0 ? 0 : worldScale.z / parentScale.z);
			}
			Engine.RefreshActive(this.gameObject);
		}

		void SetInScene(bool inScene)
		{
			this.gameObject.inScene = inScene;
			foreach (Transform child in this.children)
			{
				child.SetInScene(inScene);
			}
		}

		public Transform GetChild(int index)
		{
			return this.children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return this.children.ToList().GetEnumerator();
		}

		public void SetSiblingIndex(int index)
		{
			if (this.parentValue != null)
			{
				List<Transform> siblings = this.parentValue.children;
				Engine.RemoveRef(siblings, this);
				siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
			}
		}

		public void SetAsFirstSibling()
		{
			this.SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			this.SetSiblingIndex(int.MaxValue);
		}

		/// <summary>
		/// The child with that name, or at that path ("a/b"). Inside placeholder content a missing
		/// child is made blank on demand (not a "(Clone)": only Instantiate makes those); elsewhere a
		/// missing child answers null.
		/// </summary>
		public Transform Find(string name)
		{
			Transform found = this.FindExisting(name);
			// Each missing segment of the path is made in turn under the last one reached, so
			// Find("a/b") with neither child present makes a blank "a" and then a blank "b" under
			// it and returns "b". Unity instead returns null for any missing child.
			if (found == null && this.gameObject.IsPlaceholder && !name.Contains("(Clone)"))
			{
				Transform t = this;
				foreach (string part in name.Split('/'))
				{
					Transform next = t.FindExisting(part);
					if (next == null)
					{
						GameObject child = Placeholders.Make(part, t.gameObject, typeof(Transform));
						next = child.transform;
					}
					t = next;
				}
				found = t;
			}
			return found;
		}

		/// <summary>Old name of <see cref="Find"/>.</summary>
		public Transform FindChild(string name)
		{
			return this.Find(name);
		}

		internal Transform FindExisting(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				t = part == ".." ? t.parentValue : t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
				if (t == null)
				{
					return null;
				}
			}
			return t;
		}

		/// <summary>Hands place and hierarchy over to another transform (a plain Transform becoming a RectTransform).</summary>
		internal void ReplaceWith(Transform other)
		{
			GameObject go = this.gameObject;
			other.gameObject = go;
			other.localPosition = this.localPosition;
			other.localRotation = this.localRotation;
			other.localScale = this.localScale;
			other.parentValue = this.parentValue;
			if (this.parentValue != null)
			{
				this.parentValue.children[this.parentValue.children.FindIndex(c => ReferenceEquals(c, this))] = other;
			}
			other.children.AddRange(this.children);
			foreach (Transform child in this.children)
			{
				child.parentValue = other;
			}
			go.components[0] = other;
			this.destroyed = true;
		}
	}
}
