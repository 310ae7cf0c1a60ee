/*
 * Lets the user take a photo with the device camera, shows it in an Image and uploads it as a JPG
 * through ImageUploader. TakePicture hands NativeCamera a callback that receives the saved file
 * path, loads the file as a texture capped at maxSize, and swaps it into the Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class cameraphoto : MonoBehaviour
{
    public Image image;
    private Sprite shownSprite;

    public void OpenCameraToTakePhoto()
    {
        TakePicture(512);
    }

    private void TakePicture(int maxSize)
    {
        NativeCamera.Permission permission = NativeCamera.TakePicture((path) =>
        {
            Debug.Log("Image path: " + path);
            // A null path is skipped, so nothing changes on screen.
            if (path != null)
            {
                Texture2D texture = NativeCamera.LoadImageAtPath(path, maxSize, false, true, false);
                if (texture == null)
                {
                    Debug.Log("Couldn't load texture from " + path);
                    return;
                }
                // Vector2.zero puts the pivot at the sprite's bottom-left corner.
                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                // The previous photo's sprite and texture are shown no more.
                if (shownSprite != null) { Destroy(shownSprite.texture); Destroy(shownSprite); }
                shownSprite = sprite;
                image.sprite = sprite;
                // Errors and replies from the upload are only logged.
                ImageUploader.Initialize()
                    .SetUrl(RootBazConstants.baseurl + "test-user-profile-pic")
                    .SetTexture(texture)
                    .SetFieldName("image")
                    .SetFileName("warrior")
                    .SetType(ImageType.JPG)
                    .OnError((error) => { Debug.Log(error); })
                    .OnComplete((text) => { Debug.Log(text); })
                    .Upload();
            }
        }, maxSize, true, NativeCamera.PreferredCamera.Default);
        // Logged as soon as the request returns; the photo callback may run later.
        Debug.Log("Permission result: " + permission.ToString());
    }

    private void RecordVideo()
    {
        NativeCamera.Permission permission = NativeCamera.RecordVideo((path) =>
        {
            Debug.Log("Video path: " + path);
            if (path != null)
            {
                // The recorded file is played full screen through a file URL.
                Handheld.PlayFullScreenMovie("file://" + path);
            }
        }, NativeCamera.Quality.Default, 0, 0L, NativeCamera.PreferredCamera.Default);
        Debug.Log("Open Carema files Permission result: " + permission.ToString());
    }
}
