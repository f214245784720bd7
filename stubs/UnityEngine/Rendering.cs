// Stands in for Unity's engine: renderers, materials, textures, sprites, particles, animation, cameras, text meshes
// and colliders. They hold the values the game reads back and draw nothing (no screen); colliders feed the engine's
// trigger check.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set
            {
                if (sharedMaterials.Length == 0) sharedMaterials = new Material[1];
                sharedMaterials[0] = value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Returns a new shader for any name, so the result is never null, unlike Unity's
        /// Shader.Find, which returns null when no shader of that name is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { name = shader.name; }

        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
        public void SetColor(string name, Color value) { colors[name] = value; }
        // nothing is drawn, so nothing reads textures or keywords
        public void SetTexture(string name, Texture value) { }
        public void DisableKeyword(string keyword) { }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// The textureFormat and mipChain arguments are ignored, so EncodeToPNG writes 8-bit RGB
        /// even for RGBA32, while Unity's PNG keeps the alpha channel.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        // there is no screen: the pixels stay blank
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        // a real PNG (RGB, 8 bits) of the texture's size, all black
        public byte[] EncodeToPNG()
        {
            var raw = new byte[(width * 3 + 1) * height];
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest)) zs.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            Be(ihdr, 0, width);
            Be(ihdr, 4, height);
            ihdr[8] = 8;
            ihdr[9] = 2;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Be(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[data.Length + 12];
            Be(b, 0, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < b.Length - 4; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
            }
            Be(b, b.Length - 4, (int)~crc);
            s.Write(b);
        }
    }

    public sealed class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
        public int fontSize;
    }

    public sealed class CanvasRenderer : Component
    {
        public void SetAlpha(float alpha) { }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName, int layer, float normalizedTime) { }
        public void StopPlayback() { }
    }

    public sealed class Animation : Behaviour
    {
        public void Play() { }
    }

    public sealed class ParticleSystem : Component
    {
        bool playing;
        int maxParticles = 1000;
        MinMaxCurve rate = 10, size = 1;

        /// <summary>
        /// isPlaying stays false until Play is called, whereas Unity starts a system by itself when
        /// its playOnAwake is set, as it is by default.
        /// </summary>
        public bool isPlaying => playing;
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Clear() { }

        public MainModule main => new MainModule { ps = this };
        public EmissionModule emission => new EmissionModule { ps = this };
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule { ps = this };

        public struct MainModule
        {
            internal ParticleSystem ps;
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public MinMaxCurve rateOverTime { get => ps.rate; set => ps.rate = value; }
        }

        public struct SizeOverLifetimeModule
        {
            internal ParticleSystem ps;
            public MinMaxCurve size { get => ps.size; set => ps.size = value; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public float curveMultiplier;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant, curveMultiplier = 1 };
        }
    }

    public abstract class Collider : Component
    {
        // world centre and half extents (centred on the object, axis-aligned, rotation ignored)
        internal (Vector3, Vector3) Box()
        {
            var s = transform.lossyScale;
            s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            return (transform.position, Vector3.Scale(s, Extent) / 2);
        }

        internal abstract Vector3 Extent { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 Extent => size;
    }

    // Unity's default radius, 0.5
    public class SphereCollider : Collider
    {
        /// <summary>
        /// The sphere is tested as a cube one unit wide, scaled by the object, so points near its
        /// corners count as inside, unlike Unity's sphere of radius 0.5.
        /// </summary>
        internal override Vector3 Extent => Vector3.one;
    }
}
