// Stands in for the ImageUploader plug-in (posts a texture to a URL as a multipart file): a plain
// stand-in on the engine's UnityWebRequest and WWWForm.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public enum ImageType { JPG, PNG }

public class ImageUploader : MonoBehaviour
{
    private string url;
    private Texture2D texture;
    private string fieldName = "file";
    private string fileName = "image";
    private ImageType type = ImageType.PNG;
    private Action<string> onComplete;
    private Action<string> onError;

    // The uploader lives on a GameObject of its own, which it destroys once the upload is over.
    public static ImageUploader Initialize()
    {
        return new GameObject("ImageUploader").AddComponent<ImageUploader>();
    }

    public ImageUploader SetUrl(string value) { url = value; return this; }
    public ImageUploader SetTexture(Texture2D value) { texture = value; return this; }
    public ImageUploader SetFieldName(string value) { fieldName = value; return this; }
    public ImageUploader SetFileName(string value) { fileName = value; return this; }
    public ImageUploader SetType(ImageType value) { type = value; return this; }
    public ImageUploader OnComplete(Action<string> callback) { onComplete = callback; return this; }
    public ImageUploader OnError(Action<string> callback) { onError = callback; return this; }

    public void Upload()
    {
        StartCoroutine(Send());
    }

    private IEnumerator Send()
    {
        if (texture == null)
        {
            onError?.Invoke("No texture to upload");
        }
        else
        {
            bool jpg = type == ImageType.JPG;
            var form = new WWWForm();
            form.AddBinaryData(fieldName, jpg ? texture.EncodeToJPG() : texture.EncodeToPNG(), fileName, jpg ? "image/jpeg" : "image/png");
            using (UnityWebRequest request = UnityWebRequest.Post(url, form))
            {
                yield return request.SendWebRequest();
                if (request.result == UnityWebRequest.Result.Success) onComplete?.Invoke(request.downloadHandler.text);
                else onError?.Invoke(request.error);
            }
        }
        Destroy(gameObject);
    }
}
