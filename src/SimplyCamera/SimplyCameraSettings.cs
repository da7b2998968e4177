/*
 * Declares an empty ScriptableObject type with no fields or behavior.
 */
using UnityEngine;


namespace SimplyCamera
{
	public class SimplyCameraSettings : ScriptableObject
	{

	}
}
