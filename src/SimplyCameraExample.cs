/*
 * Demonstrates the camera manager. Each button method dispatches a photo or video request, and
 * results come back as file paths. Photos are read into one reused texture and shown on the
 * renderer. Videos play full screen, errors are logged, and the object keeps spinning.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using SimplyCamera;
using UnityEngine.Video;

public class SimplyCameraExample : MonoBehaviour
{
	public Renderer renderer;
	public VideoPlayer videoPlayer;

	private Texture2D loadedTexture;

	private void Start()
	{
		// A 2x2 placeholder; LoadImage resizes it to each loaded image's size.
		loadedTexture = new Texture2D(2, 2);
	}

	private void Update()
	{
		// Each axis turns at up to 90 degrees per second, following sine and cosine of time.
		transform.Rotate(new Vector3(Mathf.Sin(Time.time), Mathf.Cos(Time.time * 1.25f), 0) * 90 * Time.deltaTime);
	}

	public void TakePhoto()
	{
		SimplyCameraManager.instance.DispatchPhotoCamera(PhotoReceived, ErrorOccured);
	}

	public void TakeVideo()
	{
		SimplyCameraManager.instance.DispatchVideoCamera(VideoReceived, ErrorOccured);
	}

	public void PickPhoto()
	{
		SimplyCameraManager.instance.DispatchPhotoPicker(PhotoReceived, ErrorOccured);
	}

	public void PickVideo()
	{
		SimplyCameraManager.instance.DispatchVideoPicker(VideoReceived, ErrorOccured);
	}

	private void PhotoReceived(string path)
	{
		// A path that doesn't exist is ignored without any message.
		if(File.Exists(path))
		{
			videoPlayer.enabled = false;
			
			byte[] data = File.ReadAllBytes(path);
			loadedTexture.LoadImage(data);

			renderer.material.mainTexture = loadedTexture;
		}
	}

	private void VideoReceived(string path)
	{
		if(File.Exists(path))
		{
			if(path.IndexOf("file://") != 0)
			{
				Debug.Log("Adding file url protocol...");
				path = "file://" + path;
			}

			Handheld.PlayFullScreenMovie(path);
		}
	}

	private void ErrorOccured(string message)
	{
		Debug.LogError(message);
	}
}
