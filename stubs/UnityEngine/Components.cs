// Engine stand-in (not the real engine): built-in components (camera, renderers, colliders, light, particles, audio, text mesh)
// and the Unity 4 shortcut properties. Headless: the components keep their settings; nothing is rendered or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }
	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

	/// <summary>
	/// A camera. The screen mapping is the plain one of a camera at its transform's position looking
	/// along +z without rotation: orthographic cameras map orthographicSize to half the pixel height;
	/// perspective ones project at the point's distance with fieldOfView.
	/// </summary>
	public partial class Camera : Behaviour
	{
		public Camera() { fieldOfView = 60f; nearClipPlane = 0.3f; farClipPlane = 1000f; orthographicSize = 5f; rect = new Rect(0f, 0f, 1f, 1f); clearFlags = CameraClearFlags.Skybox; backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f); cullingMask = -1; eventMask = -1; useOcclusionCulling = true; }

		/// <summary>The first enabled camera, in an active object, tagged "MainCamera"; null if none.</summary>
		public static Camera main
		{
			get
			{
				foreach (var c in allCameras) if (c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}
		/// <summary>
		/// Always null here, since nothing is ever rendered; in Unity this is the camera that is
		/// rendering at that moment, seen from rendering callbacks.
		/// </summary>
		public static Camera current { get { return null; } }
		/// <summary>Every enabled camera in an active object, by depth.</summary>
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (var o in FindObjectsOfType(typeof(Camera)))
				{
					var c = o as Camera;
					if (c != null && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy) list.Add(c);
				}
				list.Sort((a, b) => a.depth.CompareTo(b.depth));
				return list.ToArray();
			}
		}
		public static int allCamerasCount { get { return allCameras.Length; } }

		public float fieldOfView { get; set; }
		public float nearClipPlane { get; set; }
		public float farClipPlane { get; set; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; }
		public float depth { get; set; }
		public int cullingMask { get; set; }
		public int eventMask { get; set; }
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; }
		public bool useOcclusionCulling { get; set; }
		public bool hdr { get; set; }
		public RenderingPath renderingPath { get; set; }
		public DepthTextureMode depthTextureMode { get; set; }
		public RenderTexture targetTexture { get; set; }
		/// <summary>The viewport rect (0..1).</summary>
		public Rect rect { get; set; }
		public Rect pixelRect
		{
			get { float sw = targetTexture != null ? targetTexture.width : Screen.width, sh = targetTexture != null ? targetTexture.height : Screen.height; return new Rect(rect.x * sw, rect.y * sh, rect.width * sw, rect.height * sh); }
			set { float sw = targetTexture != null ? targetTexture.width : Screen.width, sh = targetTexture != null ? targetTexture.height : Screen.height; rect = new Rect(value.x / sw, value.y / sh, value.width / sw, value.height / sh); }
		}
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		public float aspect { get { return aspectValue > 0f ? aspectValue : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } set { aspectValue = value; } }
		float aspectValue;
		public void ResetAspect() { aspectValue = 0f; }
		/// <summary>
		/// Render and the shader calls below do nothing here; in Unity Render draws the camera's
		/// view at once, and a replacement shader changes how the camera renders.
		/// </summary>
		public void Render() { }
		public void RenderWithShader(Shader shader, string replacementTag) { }
		public void SetReplacementShader(Shader shader, string replacementTag) { }
		public void ResetReplacementShader() { }

		Vector3 Eye { get { var t = transform; return t != null ? t.position : Vector3.zero; } }
		// World units per pixel at distance z in front of the camera.
		float UnitsPerPixel(float z)
		{
			float h = Mathf.Max(1f, pixelHeight);
			return orthographic ? 2f * orthographicSize / h : 2f * Mathf.Abs(z) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) / h;
		}
		/// <summary>z of the screen point is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var r = pixelRect;
			float k = UnitsPerPixel(p.z);
			Vector3 e = Eye;
			return new Vector3(e.x + (p.x - r.x - r.width / 2f) * k, e.y + (p.y - r.y - r.height / 2f) * k, e.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var r = pixelRect;
			Vector3 e = Eye;
			float z = p.z - e.z, k = UnitsPerPixel(z);
			if (k == 0f) k = 1e-6f;
			return new Vector3((p.x - e.x) / k + r.x + r.width / 2f, (p.y - e.y) / k + r.y + r.height / 2f, z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.width != 0f ? (p.x - r.x) / r.width : 0f, r.height != 0f ? (p.y - r.y) / r.height : 0f, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(ViewportToScreenPoint(p)); }
		public Vector3 WorldToViewportPoint(Vector3 p) { return ScreenToViewportPoint(WorldToScreenPoint(p)); }
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 o = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(o, orthographic ? Vector3.forward : o - Eye);
		}
		public Ray ViewportPointToRay(Vector3 p) { return ScreenPointToRay(ViewportToScreenPoint(p)); }
		public static int GetAllCameras(Camera[] cameras) { var all = allCameras; int n = Math.Min(all.Length, cameras.Length); Array.Copy(all, cameras, n); return n; }
	}

	public partial class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool instanced;
		public Renderer() { enabled = true; castShadows = true; receiveShadows = true; useLightProbes = false; sortingLayerName = "Default"; lightmapIndex = -1; }
		public bool enabled { get; set; }
		/// <summary>
		/// True whenever the renderer is enabled on an active object; in Unity isVisible is true
		/// only while some camera actually sees the renderer.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public bool useLightProbes { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; }
		public int sortingLayerID { get; set; }
		public int lightmapIndex { get; set; }
		public Transform probeAnchor { get; set; }
		public Bounds bounds { get; set; }
		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; instanced = false; } }
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])(value ?? new Material[0]).Clone(); instanced = false; } }
		/// <summary>This renderer's own copy of its materials, made on first use, as the engine does.</summary>
		public Material material
		{
			get { var m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; instanced = true; }
		}
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					if (shared.Length == 0) shared = new Material[] { new Material(Shader.Find("Diffuse")) };
					for (int i = 0; i < shared.Length; i++) if (shared[i] != null) { var c = new Material(shared[i]); c.name = shared[i].name + " (Instance)"; shared[i] = c; }
					instanced = true;
				}
				return (Material[])shared.Clone();
			}
			set { shared = (Material[])(value ?? new Material[0]).Clone(); instanced = true; }
		}
	}

	public partial class MeshRenderer : Renderer { }
	public partial class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; }
		public bool updateWhenOffscreen { get; set; }
		public Bounds localBounds { get; set; }
	}

	public partial class SpriteRenderer : Renderer
	{
		public SpriteRenderer() { color = Color.white; }
		public Sprite sprite { get; set; }
		public Color color { get; set; }
	}

	/// <summary>A line through the points set; kept as data.</summary>
	public partial class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[2];
		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; private set; } = 1f;
		public float endWidth { get; private set; } = 1f;
		public Color startColor { get; private set; } = Color.white;
		public Color endColor { get; private set; } = Color.white;
		public int positionCount { get { return points.Length; } set { SetVertexCount(value); } }
		public void SetVertexCount(int count) { Array.Resize(ref points, Math.Max(0, count)); }
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= points.Length) throw new IndexOutOfRangeException("LineRenderer.SetPosition: index out of bounds");
			points[index] = position;
		}
		public Vector3 GetPosition(int index) { return points[index]; }
		public void SetPositions(Vector3[] positions) { points = (Vector3[])positions.Clone(); }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public partial class MeshFilter : Component
	{
		Mesh own;
		public Mesh sharedMesh { get; set; }
		/// <summary>This filter's own copy of the shared mesh, made on first use.</summary>
		public Mesh mesh
		{
			get
			{
				if (own == null || !ReferenceEquals(own, sharedMesh))
				{
					var m = new Mesh();
					if (sharedMesh != null) { m.name = sharedMesh.name + " Instance"; m.vertices = sharedMesh.vertices; m.normals = sharedMesh.normals; m.uv = sharedMesh.uv; m.uv2 = sharedMesh.uv2; m.colors = sharedMesh.colors; m.tangents = sharedMesh.tangents; m.triangles = sharedMesh.triangles; m.bounds = sharedMesh.bounds; }
					own = sharedMesh = m;
				}
				return own;
			}
			set { own = sharedMesh = value; }
		}
	}

	public partial class Collider : Component
	{
		public Collider() { enabled = true; }
		public bool enabled { get; set; }
		public bool isTrigger { get; set; }
		/// <summary>
		/// Two plain settable properties with no link between them; in Unity reading material makes
		/// and returns the collider's own copy of its shared physic material.
		/// </summary>
		public PhysicMaterial material { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }
		public Rigidbody attachedRigidbody { get { return gameObject != null ? gameObject.GetComponent<Rigidbody>() : null; } }
		/// <summary>
		/// A zero-size box at the transform's position; in Unity the bounds enclose the collider's
		/// shape in world space, so a MeshCollider, which does not override this, has no extent
		/// here.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(Origin, Vector3.zero); } }
		internal Vector3 Origin { get { var t = transform; return t != null ? t.position : Vector3.zero; } }
		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
		/// <summary>
		/// Always misses; in Unity this casts the ray against this one collider and fills hitInfo
		/// on a hit.
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
	}

	public partial class BoxCollider : Collider
	{
		public BoxCollider() { size = Vector3.one; }
		public Vector3 center { get; set; }
		public Vector3 size { get; set; }
		/// <summary>
		/// Offsets the position by center and uses size as it is, ignoring the transform's rotation
		/// and scale, which Unity's world bounds include: size (2,2,2) on an object scaled by 3
		/// gives extents of 1 here, not 3.
		/// </summary>
		public override Bounds bounds { get { return new Bounds(Origin + center, size); } }
	}

	public partial class SphereCollider : Collider
	{
		public SphereCollider() { radius = 0.5f; }
		public Vector3 center { get; set; }
		public float radius { get; set; }
		/// <summary>
		/// The same holds for the sphere: radius 0.5 gives a box 1 unit wide, whatever the object's
		/// scale.
		/// </summary>
		public override Bounds bounds { get { return new Bounds(Origin + center, Vector3.one * radius * 2f); } }
	}

	public partial class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
	}

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	public partial class Rigidbody : Component
	{
		public Rigidbody() { mass = 1f; useGravity = true; }
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; }
		public float drag { get; set; }
		public float angularDrag { get; set; }
		public bool useGravity { get; set; }
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;
		/// <summary>
		/// The force and move calls change nothing here, neither velocity nor the transform; in
		/// Unity they act on the body in the physics step.
		/// </summary>
		public void AddForce(Vector3 force) { }
		public void AddForce(Vector3 force, ForceMode mode) { }
		public void MovePosition(Vector3 position) { }
		public void MoveRotation(Quaternion rot) { }
		public void Sleep() { }
		public void WakeUp() { }
	}

	/// <summary>Ray casts hit nothing in the stand-in: there is no physics scene.</summary>
	public partial struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Vector2 textureCoord { get; set; }
	}

	public static partial class Physics
	{
		public const int DefaultRaycastLayers = -5, AllLayers = -1, IgnoreRaycastLayer = 4;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool Raycast(Ray ray) { return false; }
		public static bool Raycast(Ray ray, float distance) { return false; }
		public static bool Raycast(Ray ray, float distance, int layerMask) { return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return new RaycastHit[0]; }
		/// <summary>
		/// Returns an empty array whatever lies in the sphere; Unity returns each collider touching
		/// or inside it.
		/// </summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return new Collider[0]; }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return new Collider[0]; }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { }
	}

	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
	public partial class Light : Behaviour
	{
		public Light() { color = Color.white; intensity = 1f; range = 10f; spotAngle = 30f; type = LightType.Point; cullingMask = -1; }
		public LightType type { get; set; }
		public Color color { get; set; }
		public float intensity { get; set; }
		public float range { get; set; }
		public float spotAngle { get; set; }
		public LightShadows shadows { get; set; }
		public int cullingMask { get; set; }
	}

	public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }
	/// <summary>A particle system with no particles: it keeps its settings and whether it is playing
	/// (a system that does not loop stops after its duration in Time.time).</summary>
	public partial class ParticleSystem : Component
	{
		bool playing, paused;
		float started, pausedAt;
		public ParticleSystem() { startSize = 1f; startColor = Color.white; startSpeed = 5f; startLifetime = 5f; duration = 5f; loop = true; playOnAwake = true; emissionRate = 10f; playbackSpeed = 1f; enableEmission = true; maxParticles = 1000; gravityModifier = 0f; }
		public float startSize { get; set; }
		public Color startColor { get; set; }
		public float startSpeed { get; set; }
		public float startLifetime { get; set; }
		public float startDelay { get; set; }
		public float startRotation { get; set; }
		public float duration { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; }
		public float emissionRate { get; set; }
		public bool enableEmission { get; set; }
		public float playbackSpeed { get; set; }
		public float gravityModifier { get; set; }
		public int maxParticles { get; set; }
		public uint randomSeed { get; set; }
		public ParticleSystemSimulationSpace simulationSpace { get; set; }
		public int particleCount { get { return 0; } }
		public float time { get { return paused ? pausedAt : playing ? (Time.time - started) * playbackSpeed : 0f; } set { started = Time.time - value / (playbackSpeed == 0f ? 1f : playbackSpeed); pausedAt = value; } }
		public bool isPlaying { get { return playing && !paused && (loop || (Time.time - started) * playbackSpeed < startDelay + duration); } }
		public bool isPaused { get { return paused; } }
		public bool isStopped { get { return !isPlaying && !paused; } }
		/// <summary>
		/// Follows isPlaying only; in Unity a system stays alive while it still has live particles,
		/// even after Stop.
		/// </summary>
		public bool IsAlive() { return isPlaying; }
		public bool IsAlive(bool withChildren) { return isPlaying; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { if (paused) { paused = false; started = Time.time - pausedAt / (playbackSpeed == 0f ? 1f : playbackSpeed); } else if (!isPlaying) { started = Time.time; } playing = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing = false; paused = false; }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { if (playing && !paused) { pausedAt = time; paused = true; } }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren, bool restart) { if (restart) started = Time.time; started -= t; playing = true; paused = true; pausedAt = t; }
		public void Emit(int count) { }
	}

	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
	public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }

	/// <summary>Plays nothing: a clip counts as playing for its length (divided by the pitch) in Time.time, or until stopped when looping.</summary>
	public partial class AudioSource : Behaviour
	{
		bool playing, paused;
		float started, pausedAt;
		public AudioSource() { volume = 1f; pitch = 1f; playOnAwake = true; maxDistance = 500f; minDistance = 1f; priority = 128; }
		public AudioClip clip { get; set; }
		public float volume { get; set; }
		public float pitch { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; }
		public bool ignoreListenerPause { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool bypassEffects { get; set; }
		public int priority { get; set; }
		public float panStereo { get; set; }
		public float pan { get; set; }
		public float spatialBlend { get; set; }
		public float dopplerLevel { get; set; }
		public float minDistance { get; set; }
		public float maxDistance { get; set; }
		public AudioRolloffMode rolloffMode { get; set; }
		float Pitch { get { return Mathf.Abs(pitch) < 1e-6f ? 1e-6f : Mathf.Abs(pitch); } }
		public float time
		{
			get { float t = paused ? pausedAt : playing ? (Time.time - started) * Pitch : 0f; float len = clip != null ? clip.length : 0f; return loop && len > 0f ? Mathf.Repeat(t, len) : Mathf.Min(t, len); }
			set { started = Time.time - value / Pitch; pausedAt = value; }
		}
		public int timeSamples { get { return clip != null ? (int)(time * clip.frequency) : 0; } set { if (clip != null && clip.frequency > 0) time = (float)value / clip.frequency; } }
		public bool isPlaying
		{
			get
			{
				if (!playing || paused || clip == null) return false;
				return loop || (Time.time - started) * Pitch < clip.length;
			}
		}
		public void Play() { playing = true; paused = false; started = Time.time; }
		public void Play(ulong delay) { Play(); started += delay / 44100f; }
		public void PlayDelayed(float delay) { Play(); started += delay; }
		/// <summary>
		/// Starts at once and ignores time; in Unity the clip starts at that absolute time on the
		/// audio DSP clock (AudioSettings.dspTime).
		/// </summary>
		public void PlayScheduled(double time) { Play(); }
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (playing && !paused) { pausedAt = (Time.time - started) * Pitch; paused = true; } }
		public void UnPause() { if (paused) { paused = false; started = Time.time - pausedAt / Pitch; } }
		/// <summary>
		/// Plays nothing and leaves this source's state untouched; in Unity the clip is played once
		/// alongside whatever the source is already playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		/// <summary>
		/// Fills the array with zeros, the output of silence; in Unity it receives the source's
		/// current output samples.
		/// </summary>
		public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
		/// <summary>Would play the clip once at the point; there is no sound to make in the stand-in.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}
	public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

	public partial class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
		public static void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
	}

	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
	public partial class TextMesh : Component
	{
		public TextMesh() { text = ""; color = Color.white; characterSize = 1f; fontSize = 0; lineSpacing = 1f; tabSize = 4f; }
		public string text { get; set; }
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public float offsetZ { get; set; }
		public TextAlignment alignment { get; set; }
		public TextAnchor anchor { get; set; }
		public float characterSize { get; set; }
		public float lineSpacing { get; set; }
		public float tabSize { get; set; }
		public bool richText { get; set; }
		public Color color { get; set; }
	}

	// Unity 4 shortcut properties: each is GetComponent of that type.
	public partial class Component
	{
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}

	public partial class GameObject
	{
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}
}
