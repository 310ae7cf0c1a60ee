// Stand-in for the Unity engine: assets (Texture, Texture2D on StbImageSharp / StbImageWriteSharp,
// Sprite, AssetBundle) and the legacy Animation component. There is no renderer: ReadPixels gives a
// blank image, and Animation.Play prints the clip it plays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    // Pixels are kept as RGBA bytes, top row first.
    public class Texture2D : Texture
    {
        byte[] pixels;
        bool readable = true;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            SetSize(width, height);
        }

        public TextureFormat format { get; }

        void SetSize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new byte[w * h * 4];
        }

        public bool LoadImage(byte[] data) => LoadImage(data, false);

        // Bytes that are no image leave Unity's 8x8 placeholder (red here) and give false.
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            readable = !markNonReadable;
            try
            {
                if (data != null && data.Length > 0)
                {
                    var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                    SetSize(image.Width, image.Height);
                    pixels = image.Data;
                    return true;
                }
            }
            catch (Exception) { }
            SetSize(8, 8);
            for (int i = 0; i < pixels.Length; i += 4) { pixels[i] = 255; pixels[i + 3] = 255; }
            return false;
        }

        public byte[] EncodeToPNG()
        {
            CheckReadable();
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);

        public byte[] EncodeToJPG(int quality)
        {
            CheckReadable();
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
            return stream.ToArray();
        }

        // As in Unity, a texture loaded with markNonReadable cannot be read from scripts.
        void CheckReadable()
        {
            if (!readable) throw new ArgumentException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts. You can make the texture readable in the Texture Import Settings.");
        }

        // Reads the screen into the texture; with no renderer the screen is blank (opaque black).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = Math.Max(0, destY); y < Math.Min(height, destY + (int)source.height); y++)
                for (int x = Math.Max(0, destX); x < Math.Min(width, destX + (int)source.width); x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    pixels[i] = pixels[i + 1] = pixels[i + 2] = 0;
                    pixels[i + 3] = 255;
                }
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    // A bundle file here is text: the first line "UnityFS", then the bundle's scene paths, one a line.
    // As in Unity, the same file cannot be loaded twice while it is loaded.
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();
        string[] scenePaths;
        string path;

        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            string[] lines = File.Exists(full) ? File.ReadAllLines(full) : null;
            if (lines == null || lines.Length == 0 || lines[0].Trim() != "UnityFS")
            {
                Debug.LogError("Unable to read header from archive file: " + path);
                return null;
            }
            if (loaded.ContainsKey(full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle
            {
                name = Path.GetFileName(full),
                path = full,
                scenePaths = lines.Skip(1).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray()
            };
            loaded[full] = bundle;
            return bundle;
        }

        public bool isStreamedSceneAssetBundle => scenePaths.Length > 0;
        public string[] GetAllScenePaths() => (string[])scenePaths.Clone();
        public void Unload(bool unloadAllLoadedObjects) => loaded.Remove(path);
        internal static void UnloadAll() => loaded.Clear();
    }

    // A clip is only its name here: new AnimationClip { name = "..." }.
    public class AnimationClip : Object { }

    public class Animation : Behaviour
    {
        readonly List<AnimationClip> clips = new List<AnimationClip>();

        public AnimationClip clip { get; set; }
        public bool isPlaying { get; private set; }

        public void AddClip(AnimationClip clip, string newName)
        {
            clip.name = newName;
            clips.Add(clip);
            if (this.clip == null) this.clip = clip;
        }

        public AnimationClip GetClip(string name) => clips.FirstOrDefault(c => c.name == name);

        public bool Play() => clip != null && Play(clip.name);

        // Prints "[animation] <object>: <clip>"; an inactive or disabled component plays nothing.
        public bool Play(string animation)
        {
            if (!isActiveAndEnabled) return false;
            isPlaying = true;
            EngineHost.Print("[animation] " + name + ": " + animation);
            return true;
        }
    }
}
