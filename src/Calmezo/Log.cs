/*
 * Forwards messages, with or without a context object, to Unity's Debug.Log.
 */
using UnityEngine;

namespace Calmezo
{
	public class Log : MonoBehaviour {
		public static void d(object message) {
			Debug.Log(message);
		}
		public static void d(object message, Object context) {
			Debug.Log(message, context);
		}
	}
}
