// Stands in for UnityEngine.Camera. Nothing is drawn: a camera holds its settings and does the real projection math
// from its transform (perspective or orthographic) between world, viewport and screen points. Camera.main is the
// first enabled camera tagged MainCamera, failing that the first enabled camera. Render() clears the target texture to
// the background colour when the camera clears to a solid colour; no scene is drawn over it; then OnPostRender is sent.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;
		public float depth;
		public RenderTexture targetTexture;
		private float? _aspect;
		private Matrix4x4? _projection, _culling;

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
				{
					if (!c.isActiveAndEnabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled) list.Add(c);
				return list.ToArray();
			}
		}
		public static int allCamerasCount { get { return allCameras.Length; } }

		public int pixelWidth { get { return Mathf.RoundToInt(rect.width * (targetTexture != null ? targetTexture.width : Screen.width)); } }
		public int pixelHeight { get { return Mathf.RoundToInt(rect.height * (targetTexture != null ? targetTexture.height : Screen.height)); } }
		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		public float aspect
		{
			get { return _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { _aspect = value; }
		}
		public void ResetAspect() { _aspect = null; }

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (_projection.HasValue) return _projection.Value;
				if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
				float w = orthographicSize * aspect;
				return Matrix4x4.Ortho(-w, w, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
			}
			set { _projection = value; }
		}
		public void ResetProjectionMatrix() { _projection = null; }

		// World to camera space, which looks down -Z as the engine's is.
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}
		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		public Matrix4x4 cullingMatrix
		{
			get { return _culling ?? projectionMatrix * worldToCameraMatrix; }
			set { _culling = value; }
		}
		public void ResetCullingMatrix() { _culling = null; }

		public void Render()
		{
			if (targetTexture != null && clearFlags == CameraClearFlags.SolidColor)
				targetTexture.Fill(backgroundColor);
			// As in Unity, the scripts on the camera's object hear that it has rendered.
			gameObject.SendMessage("OnPostRender", SendMessageOptions.DontRequireReceiver);
		}

		// Half the view's width and height at distance z in front of the camera.
		private Vector2 HalfExtent(float z)
		{
			float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtent(local.z);
			if (half.x == 0f || half.y == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(0.5f + 0.5f * local.x / half.x, 0.5f + 0.5f * local.y / half.y, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtent(position.z);
			var local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		// A ray from the near plane through the point; an orthographic camera's rays all run along its forward.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, direction);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
