/*
 * Lets the user pick an image from the device gallery through NativeGallery, shows it in the image
 * field, and uploads it with ImageUploader as a JPG under the field name image. Takepicture is the
 * public entry and limits picked images to 512 pixels. A screenshot coroutine saves the current
 * frame to the gallery and posts its PNG bytes as a multipart form to a profile picture endpoint.
 * The video and mixed-media pickers only play or log what was chosen. Each picker returns its
 * permission result at once, while the selection arrives later in a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Networking;

public class takephotogalary : MonoBehaviour {
	public Image image;
	/// <summary>
	/// The last picked sprite, kept so that it and its texture can be destroyed when the next pick
	/// replaces it.
	/// </summary>
	private Sprite shownSprite;

	public void Takepicture()
    {
		PickImage(512);
	}

	IEnumerator TakeScreenshotAndSave()
	{
		// Waiting for the end of the frame lets ReadPixels copy the fully drawn screen.
		yield return new UnityEngine.WaitForEndOfFrame();
		Texture2D texture = new Texture2D(UnityEngine.Screen.width, UnityEngine.Screen.height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), 0, 0);
		texture.Apply();
		NativeGallery.Permission permission = NativeGallery.Permission.Denied;
		permission = NativeGallery.SaveImageToGallery(texture, "GalleryTest", "Image.png", (success, path) => Debug.Log("Media save result: " + success + " " + path));
		// The PNG bytes are taken before the texture is destroyed, so the upload coroutine no
		// longer depends on the texture.
		byte[] fileByte = texture.EncodeToPNG();
		StartCoroutine(postuserprofilepic("profilepic.png", fileByte));
			Debug.Log("Take Photo Permission result 1: " + permission);
		// Cleanup
		Destroy(texture);
	}

	private void PickImage(int maxSize)
	{
		NativeGallery.Permission permission = NativeGallery.Permission.Denied;
		// The callback runs after the user chooses; the permission returned here is logged before
		// any image arrives.
		permission = NativeGallery.GetImageFromGallery((path) =>
		{
			Debug.Log("Image path: " + path);
			// A null path means the user cancelled, and the current image is kept.
			if (path != null)
			{
				// Create Texture from selected image
				Texture2D texture = NativeGallery.LoadImageAtPath(path, maxSize, false);
				if (texture == null)
				{
					Debug.Log("Couldn't load texture from " + path);
					return;
				}
				Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);

				// The texture is kept alive because the displayed sprite still uses it; the previous
				// pick's sprite and texture are shown no more and are destroyed.
				if (shownSprite != null) { Destroy(shownSprite.texture); Destroy(shownSprite); }
				shownSprite = sprite;
				image.sprite = sprite;

				// The upload starts right after display; both its error and completion callbacks
				// only log.
				ImageUploader
				.Initialize()
				.SetUrl(RootBazConstants.baseurl + "test-user-profile-pic")
				.SetTexture(texture)
				.SetFieldName("image")
				.SetFileName("warrior")
				.SetType(ImageType.JPG)
				.OnError((string error) =>
				{
					Debug.Log(error);
				})
				.OnComplete((string text) =>
				{
					Debug.Log(text);
				})
				.Upload();
			}
		}, "", "image/*");

		// Log permission
		Debug.Log("Take Photo Permission result 2: " + permission);
	}

	private void PickVideo()
	{
		NativeGallery.Permission permission = NativeGallery.Permission.Denied;
		permission = NativeGallery.GetVideoFromGallery((path) =>
		{
			Debug.Log("Video path: " + path);
			// A null path means nothing was chosen and nothing plays.
			if (path != null)
			{
				// Play the selected video
				Handheld.PlayFullScreenMovie("file://" + path);

			}
		}, "Select a video", "video/*");

		Debug.Log("Take Photo Permission result 3: " + permission);
	}

	// Example usage: pick image/video at once
	private void PickImageOrVideo()
	{
		// On devices that cannot mix media types in one picker nothing happens.
		if (NativeGallery.CanSelectMultipleMediaTypesFromGallery())
		{
			NativeGallery.Permission permission = NativeGallery.Permission.Denied;
			permission = NativeGallery.GetMixedMediaFromGallery((path) =>
			{
				Debug.Log("Media path: " + path);
				if (path != null)
				{
					// Check if the selected file is an Image or Video
					NativeGallery.MediaType mediaType = NativeGallery.GetMediaTypeOfFile(path);
					if (mediaType == NativeGallery.MediaType.Image)
					{
						Debug.Log("Picked image");
					}
					else if (mediaType == NativeGallery.MediaType.Video)
					{
						Debug.Log("Picked video");
					}
					else
						Debug.Log("Probably picked something else");
				}
			}, NativeGallery.MediaType.Image | NativeGallery.MediaType.Video, "Select an image or video");

			Debug.Log("Take Photo Permission result 4: " + permission);
		}
	}

	/// <summary>
	/// Posts the PNG bytes in a multipart form under the field name image with the file name
	/// profilepic.png, using the stored bearer token as the Authorization header.
	/// </summary>
	private IEnumerator postuserprofilepic(string extension, byte[] fileByte)
	{
		string bearertoken = PlayerPrefs.GetString("bearertoken");
		string func = "update-user-profile-pic";
		string url = "https://staging.snakeleague.example/restapi/api/v1/" + func;

		WWWForm form = new WWWForm();
		form.AddBinaryData("image", fileByte, "profilepic.png", "image/png");

		using (UnityWebRequest request = UnityWebRequest.Post(url, form))
		{
			request.SetRequestHeader("Authorization", bearertoken);
			yield return request.SendWebRequest();
			// Only a connection error is logged as an error; every other reply is parsed and
			// logged.
			if (request.result == UnityWebRequest.Result.ConnectionError)
			{
				Debug.LogError(string.Format("Error: {0}", request.error));
			}
			else
			{
				var N = SimpleJSON.JSON.Parse(request.downloadHandler.text);
				string p = N;
				Debug.Log("Profile" + p);
			}
		}
	}





}
