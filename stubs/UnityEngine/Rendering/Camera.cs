// Stand-in for the Unity engine's Camera: it renders nothing, but projects screen points into the
// world from its transform, projection and the screen size.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Camera : Behaviour
	{
		const float FieldOfView = 60f;
		const float NearClipPlane = 0.3f;
		static readonly List<Camera> s_Cameras = new List<Camera>();

		public Camera() { s_Cameras.Add(this); }

		static IEnumerable<Camera> Enabled()
		{
			s_Cameras.RemoveAll(c => c.m_Destroyed);
			return s_Cameras.Where(c => c.isActiveAndEnabled);
		}

		// The first enabled camera tagged "MainCamera".
		public static Camera main { get { return Enabled().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); } }

		public static Camera[] allCameras { get { return Enabled().ToArray(); } }

		public bool orthographic { get; set; }

		public float orthographicSize { get; set; } = 5f;

		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);

		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

		public RenderTexture targetTexture { get; set; }

		float PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }

		float PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public float aspect { get { return PixelHeight > 0f ? PixelWidth / PixelHeight : 1f; } }

		// The point of the view plane at distance 1 (perspective) or the offset on the view plane
		// (orthographic) under a screen position, in camera space.
		Vector3 ViewOffset(Vector3 screen)
		{
			float nx = PixelWidth > 0f ? screen.x / PixelWidth * 2f - 1f : 0f;
			float ny = PixelHeight > 0f ? screen.y / PixelHeight * 2f - 1f : 0f;
			if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0f);
			float tan = (float)Math.Tan(FieldOfView * 0.5f * Math.PI / 180.0);
			return new Vector3(nx * tan * aspect, ny * tan, 1f);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			Vector3 offset = ViewOffset(position);
			if (orthographic)
				return new Ray(t.position + t.rotation * new Vector3(offset.x, offset.y, NearClipPlane), t.forward);
			Vector3 direction = (t.rotation * offset).normalized;
			return new Ray(t.position + t.rotation * (offset * NearClipPlane), direction);
		}

		// The screen point (pixels) of a world point; z is its distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float x = local.x, y = local.y;
			if (orthographic)
			{
				x /= orthographicSize * aspect;
				y /= orthographicSize;
			}
			else
			{
				float tan = (float)Math.Tan(FieldOfView * 0.5f * Math.PI / 180.0);
				x /= local.z * tan * aspect;
				y /= local.z * tan;
			}
			return new Vector3((x + 1f) * 0.5f * PixelWidth, (y + 1f) * 0.5f * PixelHeight, local.z);
		}

		// position.z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 offset = ViewOffset(position);
			if (orthographic)
				return t.position + t.rotation * new Vector3(offset.x, offset.y, position.z);
			return t.position + t.rotation * (offset * position.z);
		}
	}
}
