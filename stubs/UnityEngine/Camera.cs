// Stand-in of the Unity engine API (plain, written from the callers in src/): the orthographic camera.
// It renders nothing, but maps points between world and screen as Unity does: the view is
// 2 * orthographicSize high and aspect times as wide, centred on the camera's position (turned by its
// rotation), filling the camera's pixel rect; screen x runs from the left and y up from the bottom.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		Rect m_rect = new Rect(0f, 0f, 1f, 1f);

		public float orthographicSize { get; set; } = 5f;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		/// <summary>The normalized viewport rect, (0, 0, 1, 1) for the whole screen.</summary>
		public Rect rect { get { return m_rect; } set { m_rect = value; } }
		public Rect pixelRect
		{
			get
			{
				float x0 = Mathf.Clamp01(m_rect.xMin), x1 = Mathf.Clamp01(m_rect.xMax), y0 = Mathf.Clamp01(m_rect.yMin), y1 = Mathf.Clamp01(m_rect.yMax);
				return new Rect(x0 * Screen.width, y0 * Screen.height, (x1 - x0) * Screen.width, (y1 - y0) * Screen.height);
			}
		}
		public int pixelWidth { get { return Mathf.RoundToInt(pixelRect.width); } }
		public int pixelHeight { get { return Mathf.RoundToInt(pixelRect.height); } }
		public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get { return Engine.AllObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera").SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled); }
		}

		public void Render() { }

		Quaternion InverseRotation() { Quaternion q = transform.rotation; return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		/// <summary>Screen pixels, with z the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = InverseRotation() * (position - transform.position);
			Rect p = pixelRect;
			float halfHeight = orthographicSize, halfWidth = orthographicSize * aspect;
			return new Vector3(p.x + (local.x / halfWidth * 0.5f + 0.5f) * p.width, p.y + (local.y / halfHeight * 0.5f + 0.5f) * p.height, local.z);
		}

		/// <summary>The world point under a screen pixel, position.z in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect p = pixelRect;
			float vx = p.width > 0f ? (position.x - p.x) / p.width : 0.5f, vy = p.height > 0f ? (position.y - p.y) / p.height : 0.5f;
			Vector3 local = new Vector3((vx - 0.5f) * 2f * orthographicSize * aspect, (vy - 0.5f) * 2f * orthographicSize, position.z);
			return transform.position + transform.rotation * local;
		}
	}
}
