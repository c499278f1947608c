/*
 * Captures camera views as PNG bytes by rendering cameras into a temporary render texture, reading
 * it into a Texture2D and encoding it. CaptureScreenshot uses the configured camera list and
 * culling mask at screen size, getScreenshot uses every scene camera sorted by depth at a given
 * size, and the coroutine overload runs the former at frame end.
 */
using UnityEngine;
using Valtelor;

public class ScreenShotScript : MonoBehaviour
{
	public LayerMask cullingMask;
	
	public System.Collections.Generic.List<Camera> cameras = new System.Collections.Generic.List<Camera>();
	
	public byte[] CaptureScreenshot()
	{
		int screenshotWidth = Screen.width;
		int screenshotHeight = Screen.height;
		
		RenderTexture renderTexture = RenderTexture.GetTemporary(
			screenshotWidth,
			screenshotHeight,
			24,
			RenderTextureFormat.ARGB32);
		
		// Cameras draw in list order into one shared texture, so later ones paint over earlier
		// ones.
		foreach( Camera c in cameras)
		{
			if(c.enabled)
			{
					
				c.targetTexture = renderTexture;
				// Each camera's own mask and target are restored after rendering so its normal
				// view is unchanged.
				LayerMask savedCfg = c.cullingMask;
				c.cullingMask = cullingMask;
				c.Render();

					
				c.cullingMask = savedCfg;
				c.targetTexture = null;
			}
		}
		
		// ReadPixels copies from the active render texture, so it must be set first.
		RenderTexture.active = renderTexture;
		Texture2D renderResult = new Texture2D( screenshotWidth, screenshotHeight, TextureFormat.RGB24, false);
		renderResult.ReadPixels( new Rect( 0, 0, screenshotWidth, screenshotHeight), 0, 0);
		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary( renderTexture);
		
		return renderResult.EncodeToPNG();
	}

	void WriteImageToDisc(byte[] imageData, string fileName)
		{
		
 // The path is the persistent data path, then "/ScreenShots/", then the name plus ".png".
 // File.Create does not create that folder and overwrites any file with that name.
 string fileloc = string.Format("{0}{1}{2}.png", MenuManager.Instance.PersistentDataPath, "/ScreenShots/", fileName);
        using(System.IO.FileStream f = System.IO.File.Create(fileloc))
        {
            f.Write(imageData, 0, imageData.Length);
        }
		  
		}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public byte[] getScreenshot(int a_Width, int a_Height)
	{
		System.Collections.Generic.List<Camera> camerasInScene = new System.Collections.Generic.List<Camera>( Camera.allCameras );
		
		// Put them in order by depth
		camerasInScene.Sort(delegate(Camera x, Camera y) {
			// The depth difference is cast to int, so cameras less than one depth apart, such as 0
			// and 0.5, compare as equal.
			return (int)(x.depth - y.depth);
		});
		
		RenderTexture renderTexture = RenderTexture.GetTemporary(a_Width, a_Height, 24);
		RenderTexture.active = renderTexture;
		
		foreach (Camera sceneCamera in camerasInScene) {
			if (sceneCamera.enabled) {
				sceneCamera.targetTexture = renderTexture;
				sceneCamera.Render();
				sceneCamera.targetTexture = null;
			}
		}
		
		Texture2D renderResult = new Texture2D(a_Width, a_Height, TextureFormat.ARGB32, false);
		renderResult.ReadPixels(new Rect(0, 0, a_Width, a_Height), 0, 0, false);
		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary(renderTexture);
		
		return renderResult.EncodeToPNG();
	}

	public System.Collections.IEnumerator CaptureScreenshot(System.Action<byte[]> onComplete) {
		// Waiting until the end of the frame lets that frame finish rendering before the capture.
		yield return new WaitForEndOfFrame();
		byte[] ret = CaptureScreenshot();
		if(onComplete != null) {
			onComplete(ret);
			yield break;
		}
	}

}
