// Stands in for the NativeGallery plug-in (the device's photo gallery): a plain stand-in. A pick
// hands back the file named by the environment variable NATIVE_GALLERY_PICTURE (a video by
// NATIVE_GALLERY_VIDEO); unset, the callback gets null, as when the user cancels. Saved pictures
// go to <persistentDataPath>/Gallery/<album>/.
using System;
using System.IO;
using NativeCameraNamespace;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    [Flags]
    public enum MediaType { Image = 1, Video = 2, Audio = 4 }

    public delegate void MediaPickCallback(string path);
    public delegate void MediaSaveCallback(bool success, string path);

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        callback?.Invoke(NCDevice.FileFrom("NATIVE_GALLERY_PICTURE"));
        return Permission.Granted;
    }

    public static Permission GetVideoFromGallery(MediaPickCallback callback, string title = "", string mime = "video/*")
    {
        callback?.Invoke(NCDevice.FileFrom("NATIVE_GALLERY_VIDEO"));
        return Permission.Granted;
    }

    public static Permission GetMixedMediaFromGallery(MediaPickCallback callback, MediaType mediaTypes, string title = "")
    {
        string path = (mediaTypes & MediaType.Image) != 0 ? NCDevice.FileFrom("NATIVE_GALLERY_PICTURE") : null;
        if (path == null && (mediaTypes & MediaType.Video) != 0) path = NCDevice.FileFrom("NATIVE_GALLERY_VIDEO");
        callback?.Invoke(path);
        return Permission.Granted;
    }

    public static bool CanSelectMultipleMediaTypesFromGallery() { return true; }

    public static MediaType GetMediaTypeOfFile(string path)
    {
        switch (Path.GetExtension(path ?? "").ToLowerInvariant())
        {
            case ".png": case ".jpg": case ".jpeg": case ".gif": case ".bmp": case ".webp": case ".heic": return MediaType.Image;
            case ".mp4": case ".mov": case ".3gp": case ".mkv": case ".webm": case ".avi": return MediaType.Video;
            case ".mp3": case ".wav": case ".ogg": case ".m4a": case ".aac": return MediaType.Audio;
            default: return (MediaType)0;
        }
    }

    public static Permission SaveImageToGallery(Texture2D image, string album, string filename, MediaSaveCallback callback = null)
    {
        string path = null;
        bool ok = false;
        try
        {
            string folder = Path.Combine(Application.persistentDataPath, "Gallery", album);
            Directory.CreateDirectory(folder);
            path = Path.Combine(folder, filename);
            string ext = Path.GetExtension(filename).ToLowerInvariant();
            File.WriteAllBytes(path, ext == ".jpg" || ext == ".jpeg" ? image.EncodeToJPG() : image.EncodeToPNG());
            ok = true;
        }
        catch (Exception e)
        {
            Debug.LogError("NativeGallery: could not save " + filename + ": " + e.Message);
            path = null;
        }
        callback?.Invoke(ok, path);
        return Permission.Granted;
    }

    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true,
        bool generateMipmaps = true, bool linearColorSpace = false)
    {
        return NCDevice.LoadImage(imagePath, maxSize, markTextureNonReadable);
    }
}
