// Stands in for the NativeCamera plug-in (the device camera): a plain stand-in. The "camera"
// hands back the picture file named by the environment variable NATIVE_CAMERA_PICTURE (the video
// file by NATIVE_CAMERA_VIDEO); unset, the callback gets null, as when the user cancels.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;
using UnityEngine;

public static class NativeCamera
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
    public enum PreferredCamera { Default = -1, Rear = 0, Front = 1 }
    public enum Quality { Default = -1, Low = 0, Medium = 1, High = 2 }

    public delegate void CameraCallback(string path);

    public static Permission TakePicture(CameraCallback callback, int maxSize = -1, bool saveAsJPEG = true,
        PreferredCamera preferredCamera = PreferredCamera.Default)
    {
        callback?.Invoke(NativeCameraNamespace.NCDevice.FileFrom("NATIVE_CAMERA_PICTURE"));
        return Permission.Granted;
    }

    public static Permission RecordVideo(CameraCallback callback, Quality quality = Quality.Default,
        int maxDuration = 0, long maxSizeBytes = 0L, PreferredCamera preferredCamera = PreferredCamera.Default)
    {
        callback?.Invoke(NativeCameraNamespace.NCDevice.FileFrom("NATIVE_CAMERA_VIDEO"));
        return Permission.Granted;
    }

    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true,
        bool generateMipmaps = true, bool linearColorSpace = false)
    {
        return NativeCameraNamespace.NCDevice.LoadImage(imagePath, maxSize, markTextureNonReadable);
    }
}

namespace NativeCameraNamespace
{
    // The device side shared by the camera and gallery stand-ins.
    public static class NCDevice
    {
        // The file the device hands back: the one an environment variable names, null when unset.
        public static string FileFrom(string variable)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(path) ? null : path;
        }

        // Decodes the image file to RGBA, box-filters it down until its longer side is at most
        // maxSize (no limit when maxSize <= 0), and loads it into a Texture2D. Null when the file
        // is missing or no image. A texture marked non-readable cannot be encoded, as in Unity.
        public static Texture2D LoadImage(string path, int maxSize, bool markNonReadable)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            ImageResult img;
            try { img = ImageResult.FromMemory(File.ReadAllBytes(path), StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return null; }
            if (img == null || img.Data == null) return null;

            int w = img.Width, h = img.Height;
            byte[] pixels = img.Data;
            if (maxSize > 0 && Math.Max(w, h) > maxSize)
            {
                double scale = (double)maxSize / Math.Max(w, h);
                int nw = Math.Min(maxSize, Math.Max(1, (int)Math.Round(w * scale)));
                int nh = Math.Min(maxSize, Math.Max(1, (int)Math.Round(h * scale)));
                pixels = BoxScale(pixels, w, h, nw, nh);
                w = nw; h = nh;
            }

            byte[] png;
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WritePng(pixels, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                png = ms.ToArray();
            }
            var texture = new Texture2D(w, h, TextureFormat.RGB24, false);
            return texture.LoadImage(png, markNonReadable) ? texture : null;
        }

        // Each target pixel is the mean of the source pixels its box covers (RGBA, 4 bytes each).
        private static byte[] BoxScale(byte[] src, int w, int h, int nw, int nh)
        {
            var dst = new byte[nw * nh * 4];
            for (int y = 0; y < nh; y++)
            {
                int y0 = (int)((long)y * h / nh), y1 = Math.Max(y0 + 1, (int)((long)(y + 1) * h / nh));
                for (int x = 0; x < nw; x++)
                {
                    int x0 = (int)((long)x * w / nw), x1 = Math.Max(x0 + 1, (int)((long)(x + 1) * w / nw));
                    long r = 0, g = 0, b = 0, a = 0;
                    for (int sy = y0; sy < y1; sy++)
                        for (int sx = x0; sx < x1; sx++)
                        {
                            int i = (sy * w + sx) * 4;
                            r += src[i]; g += src[i + 1]; b += src[i + 2]; a += src[i + 3];
                        }
                    long n = (long)(y1 - y0) * (x1 - x0);
                    int o = (y * nw + x) * 4;
                    dst[o] = (byte)(r / n); dst[o + 1] = (byte)(g / n); dst[o + 2] = (byte)(b / n); dst[o + 3] = (byte)(a / n);
                }
            }
            return dst;
        }
    }
}
