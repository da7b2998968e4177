/*
 * Receives success and error calls from the named Java callback interface. Instead of calling the
 * delegates directly, it wraps each result in a closure and hands it to queueSetter, so the caller
 * decides where and when they run. Both delegates are checked for null; queueSetter is not, so a
 * null one only fails once a result arrives.
 */
using System;
using UnityEngine;

namespace SimplyCamera
{
	public delegate void NativeMediaDelegate(string data);

	public class NativeMediaCallback : AndroidJavaProxy
	{
		NativeMediaDelegate successDelegate;
		NativeMediaDelegate errorDelegate;
		Action<Action> queueSetter;

		public NativeMediaCallback(NativeMediaDelegate successCallback, NativeMediaDelegate errorCallback, Action<Action> queueSetter) : base("com.nordicedu.media.PluginCallback")
		{
			this.initialize(successCallback, errorCallback, queueSetter);
		}

		void initialize(NativeMediaDelegate successCallback, NativeMediaDelegate errorCallback, Action<Action> queueSetter)
		{
			if (successCallback == null) {
				throw new ArgumentNullException("successCallback", "successCallback cannot be null");
			}
			if (errorCallback == null) {
				throw new ArgumentNullException("errorCallback", "errorCallback cannot be null");
			}

			this.successDelegate = successCallback;
			this.errorDelegate = errorCallback;
			this.queueSetter = queueSetter;
		}

		public void OnSuccess(string result)
		{
			// The closure captures result, so the delegate gets the value Java passed even when it
			// runs later.
			queueSetter(() => successDelegate(result));
		}

		public void OnError(string result)
		{
			queueSetter(() => errorDelegate(result));
		}
	}
}
