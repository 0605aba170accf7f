// Stand-in for the engine's rendering, particles and sound (data only: they keep what is set).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds rendering, particle and sound state as plain fields; nothing is drawn or played.
	/// Unlike Unity, Material.SetColor discards its value and RenderToCubemap renders nothing, only
	/// reporting whether a cubemap was given.
	/// </summary>
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Cubemap : Texture { }

	public class Material : Object
	{
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public void SetColor(string name, Color value) { }
	}

	public static class RenderSettings
	{
		public static Material skybox;
	}

	public class Mesh : Object
	{
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mat;
		/// <summary>Never null, as in the engine.</summary>
		public Material material { get => mat ??= new Material(); set => mat = value; }
		/// <summary>No camera renders here; visible while enabled on an active object.</summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
	}

	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float farClipPlane = 1000f, nearClipPlane = 0.3f, orthographicSize = 5f;
		public bool RenderToCubemap(Cubemap cubemap) => cubemap != null;
	}

	public class ReflectionProbe : Behaviour { }

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public float startLifetime = 5f;
		bool emitting = true;

		public void Play(bool withChildren = true) { Each(withChildren, p => p.isPlaying = true); }
		public void Stop(bool withChildren = true) { Each(withChildren, p => p.isPlaying = false); }

		void Each(bool withChildren, System.Action<ParticleSystem> a)
		{
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) a(p);
			else a(this);
		}

		public EmissionModule emission => new EmissionModule(this);

		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem s) { system = s; }
			public bool enabled { get => system.emitting; set => system.emitting = value; }
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
