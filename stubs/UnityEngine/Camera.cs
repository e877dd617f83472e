// Stand-in for UnityEngine (Unity is not on this machine): orthographic cameras. Nothing is drawn;
// screen/world conversion is worked out from the camera's position, orthographicSize, viewport rect
// and the Screen size (the camera's rotation is ignored).
using System.Linq;
namespace UnityEngine
{
	/// <summary>An orthographic camera: plain view values and screen/world conversion.</summary>
	public sealed class Camera : Behaviour
	{
		/// <summary>The first active camera on an object named "Main Camera", else the first active camera.</summary>
		public static Camera main
		{
			get
			{
				Camera[] cameras = allCameras;
				return cameras.FirstOrDefault(c => c.name == "Main Camera") ?? cameras.FirstOrDefault();
			}
		}

		/// <summary>Every enabled camera on an active object.</summary>
		public static Camera[] allCameras
		{
			get { return FindObjectsOfType<Camera>(); }
		}

		public static int allCamerasCount
		{
			get { return allCameras.Length; }
		}

		public float orthographicSize { get; set; } = 5f;

		/// <summary>The part of the screen drawn to, in 0..1 screen units.</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public float depth { get; set; }

		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

		public int cullingMask { get; set; } = -1;

		/// <summary>Width over height of the camera's part of the screen.</summary>
		public float aspect
		{
			get { return Screen.width * this.rect.width / (Screen.height * this.rect.height); }
		}

		/// <summary>Viewport (0..1 over the camera's rect) to world; z is the distance in front of the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 p = this.transform.position;
			return new Vector3(
				p.x + (position.x - 0.5f) * 2f * this.orthographicSize * this.aspect,
				p.y + (position.y - 0.5f) * 2f * this.orthographicSize,
				p.z + position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = this.rect;
			return this.ViewportToWorldPoint(new Vector3(
				(position.x - r.x * Screen.width) / (r.width * Screen.width),
				(position.y - r.y * Screen.height) / (r.height * Screen.height),
				position.z));
		}

		/// <summary>World to screen pixels; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = this.transform.position;
			Rect r = this.rect;
			float vx = (position.x - p.x) / (2f * this.orthographicSize * this.aspect) + 0.5f;
			float vy = (position.y - p.y) / (2f * this.orthographicSize) + 0.5f;
			return new Vector3(
				(r.x + vx * r.width) * Screen.width,
				(r.y + vy * r.height) * Screen.height,
				position.z - p.z);
		}
	}
}
