// Stand-in for Unity 4's UnityEngine: rendering. Camera (60 degree perspective looking along +z), Renderer,
// MeshRenderer, LineRenderer (keeps its points, colours and widths), Material (a colour) and ParticleEmitter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		const float FieldOfView = 60f;

		public int eventMask = -1;

		// The enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject g in Engine.objects)
				{
					if (g.tag != "MainCamera" || !g.activeInHierarchy)
					{
						continue;
					}
					Camera c = g.GetComponent<Camera>();
					if ((object)c != null && c.enabled)
					{
						return c;
					}
				}
				return null;
			}
		}

		static float FocalPixels
		{
			get { return Screen.height * 0.5f / (float)Math.Tan(FieldOfView * 0.5 * Math.PI / 180.0); }
		}

		// Pixels from the bottom-left corner; z = depth in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 d = position - transform.position;
			float z = Math.Abs(d.z) < 1e-6f ? 1e-6f : d.z;
			float f = FocalPixels;
			return new Vector3(Screen.width * 0.5f + d.x * f / z, Screen.height * 0.5f + d.y * f / z, d.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float f = FocalPixels;
			Vector3 direction = new Vector3((position.x - Screen.width * 0.5f) / f, (position.y - Screen.height * 0.5f) / f, 1f);
			return new Ray(transform.position, direction);
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;

		internal Material()
		{
		}

		internal Material Copy()
		{
			return new Material { name = name, color = color };
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mat;

		// Each renderer has its own material (made on first use), as Unity's renderer.material.
		public Material material
		{
			get
			{
				if (mat == null)
				{
					mat = new Material();
				}
				return mat;
			}
			set { mat = value; }
		}

		internal override void AfterCopy()
		{
			if (mat != null)
			{
				mat = mat.Copy();
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[2];
		Color colorStart = Color.white;
		Color colorEnd = Color.white;
		float widthStart = 1f;
		float widthEnd = 1f;

		// Read-only state for the host to print.
		public IReadOnlyList<Vector3> positions { get { return points; } }
		public int vertexCount { get { return points.Length; } }
		public Color startColor { get { return colorStart; } }
		public Color endColor { get { return colorEnd; } }
		public float startWidth { get { return widthStart; } }
		public float endWidth { get { return widthEnd; } }

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= 0 && index < points.Length)
			{
				points[index] = position;
			}
		}

		public void SetColors(Color start, Color end)
		{
			colorStart = start;
			colorEnd = end;
		}

		public void SetVertexCount(int count)
		{
			Array.Resize(ref points, Math.Max(0, count));
		}

		public void SetWidth(float start, float end)
		{
			widthStart = start;
			widthEnd = end;
		}
	}

	// Legacy particles: nothing to draw, so simulating and emitting do nothing.
	public class ParticleEmitter : Component
	{
		public void Simulate(float deltaTime)
		{
		}

		public void Emit(int count)
		{
		}
	}
}
