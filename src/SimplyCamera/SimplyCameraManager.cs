using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace SimplyCamera
{
	public class SimplyCameraManager : MonoBehaviour
	{
#region Singleton Pattern
		static SimplyCameraManager _instance;

		public static SimplyCameraManager instance { get
			{
				if (_instance == null)
				{
					Debug.LogWarning("MediaPlugin has no instance.");
				}

				return _instance;
			}
		}

		Queue<Action> resultQueue = new Queue<Action>();

		[SerializeField]
		bool dontDestroyOnLoad = true;

		void Start()
		{
			if (_instance != null)
			{
				Destroy(this);
				return;
			}

			_instance = this;
			
			if(dontDestroyOnLoad)
			{
				DontDestroyOnLoad(this.gameObject);
			}
		}

		void Update()
		{
			lock (resultQueue)
			while (resultQueue.Count > 0)
			{
				resultQueue.Dequeue()();
			}
		}
#endregion

		#region Unified Methods
		public void DispatchPhotoCamera(NativeMediaDelegate successCallback, NativeMediaDelegate errorCallback)
		{
			// Android
			MakeCall(
				"takePhoto", 
				new NativeMediaCallback(successCallback, errorCallback, EnqueueResult)
			);
		}

		public void DispatchPhotoPicker(NativeMediaDelegate successCallback, NativeMediaDelegate errorCallback)
		{
			// Android
			MakeCall(
				"pickPhoto", 
				new NativeMediaCallback(successCallback, errorCallback, EnqueueResult)
			);
		}

		public void DispatchVideoCamera(NativeMediaDelegate successCallback, NativeMediaDelegate errorCallback)
		{
			// Android
			MakeCall(
				"takeVideo", 
				new NativeMediaCallback(successCallback, errorCallback, EnqueueResult)
			);
		}

		public void DispatchVideoPicker(NativeMediaDelegate successCallback, NativeMediaDelegate errorCallback)
		{
			// Android
			MakeCall(
				"pickVideo", 
				new NativeMediaCallback(successCallback, errorCallback, EnqueueResult)
			);
		}

		void EnqueueResult(Action resultCallback)
		{
			lock (resultQueue) resultQueue.Enqueue(resultCallback);
		}
		#endregion

		#region Call Forwarding
		void MakeCall(string function, NativeMediaCallback callback)
		{
			MakeAndroidCall(function, callback);
		}

#if UNITY_ANDROID
		static void MakeAndroidCall(string function, params object[] args)
		{
			using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					using (AndroidJavaObject bridge = new AndroidJavaObject("com.nordicedu.media.MediaPlugin"))
					{
						object[] okArgs = new object[args.Length + 1];

						okArgs[0] = activity;
						args.CopyTo(okArgs, 1);

						bridge.Call(function, okArgs);
					}
				}
			}
		}
#else
		static void MakeAndroidCall(string function, params object[] args)
		{
			Debug.LogError("Cannot call " + function + " on this platform.");
		}
#endif
		#endregion
	}
}
