// Stand-in for the engine's renderer and graphics types. Nothing is drawn: textures keep their
// pixels, a camera's Render draws nothing (so ReadPixels reads a blank, white image), and
// renderers, materials, animations, animators and colliders keep what is set on them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat { RGB24, RGBA32 }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

		/// <summary>
		/// The format and mipChain arguments are ignored here. Every texture holds one Color32 per
		/// pixel and has no mipmaps, whereas Unity stores the pixels in the format asked for.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		public static Texture2D whiteTexture {
			get {
				Texture2D t = new Texture2D(4, 4) { name = "white" };
				t.Fill(new Color32(255, 255, 255, 255));
				return t;
			}
		}

		void Fill(Color32 c) { for (int i = 0; i < pixels.Length; i++) { pixels[i] = c; } }

		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

		public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }

		/// <summary>
		/// Does nothing here, since the pixels live only in the managed array; Unity uploads the
		/// changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

		/// <summary>Reads the active render target, which the stand-in renderer leaves blank (white).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			// Only the width and height of source are used. Its x and y and RenderTexture.active
			// are ignored, so any region reads as white.
			int w = Math.Min((int)source.width, width - destX);
			int h = Math.Min((int)source.height, height - destY);
			for (int y = 0; y < h; y++) {
				for (int x = 0; x < w; x++) { pixels[(destY + y) * width + destX + x] = new Color32(255, 255, 255, 255); }
			}
		}

		/// <summary>Rows are kept bottom first, as in Unity; PNG rows are top first.</summary>
		public byte[] EncodeToPNG()
		{
			byte[] data = new byte[width * height * 4];
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					Color32 c = pixels[(height - 1 - y) * width + x];
					int i = (y * width + x) * 4;
					data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
				}
			}
			using (MemoryStream stream = new MemoryStream()) {
				new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}

		public bool LoadImage(byte[] png)
		{
			ImageResult image = ImageResult.FromMemory(png, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			width = image.Width;
			height = image.Height;
			pixels = new Color32[width * height];
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					int i = (y * width + x) * 4;
					pixels[(height - 1 - y) * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
				}
			}
			// Returns true whenever decoding does not throw; Unity returns false for data it
			// cannot read as an image.
			return true;
		}

		public override string ToString() { return "texture " + (name != "" ? name : width + "x" + height); }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Camera : Behaviour
	{
		public RenderTexture targetTexture;

		public void Render() { }

		/// <summary>World units are the screen's pixels, with the origin at its centre.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float w = targetTexture != null ? targetTexture.width : Screen.width;
			float h = targetTexture != null ? targetTexture.height : Screen.height;
			return new Vector3(position.x + w / 2, position.y + h / 2, position.z);
		}
	}

	public class Material : Object
	{
		readonly SortedDictionary<string, float> floats = new SortedDictionary<string, float>();

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			foreach (var kv in source.floats) { floats[kv.Key] = kv.Value; }
		}

		public void SetFloat(string property, float value) { floats[property] = value; }

		public float GetFloat(string property) { return floats.TryGetValue(property, out float v) ? v : 0f; }

		public override string ToString() { return "material " + name + " " + string.Join(" ", floats.Select(kv => kv.Key + "=" + kv.Value)); }
	}

	public class Renderer : Behaviour
	{
		public Material sharedMaterial;
		Material instance;

		/// <summary>The renderer's own copy of its shared material, made on first use, as in Unity.</summary>
		public Material material {
			get {
				if (instance == null) { instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); }
				return instance;
			}
			set { instance = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Collider : Behaviour { }

	public class AnimationClip : Object
	{
		public float length = 1f;
	}

	public class Animation : Behaviour
	{
		readonly List<AnimationClip> clips = new List<AnimationClip>();
		public AnimationClip clip;
		public string playing;

		public void AddClip(AnimationClip added, string clipName)
		{
			added.name = clipName;
			clips.Add(added);
		}

		public AnimationClip GetClip(string clipName) { return clips.FirstOrDefault(c => c.name == clipName); }

		public bool Play()
		{
			if (clip == null) { return false; }
			playing = clip.name;
			return true;
		}

		public override string ToString() { return "animation " + (playing ?? "stopped"); }
	}

	public class Animator : Behaviour
	{
		public string state;
		public string trigger;

		public void Play(string stateName) { state = stateName; }

		public void SetTrigger(string name) { trigger = name; }

		public override string ToString() { return "animator " + state + (trigger != null ? " trigger " + trigger : ""); }
	}
}
