/*
 * Exposes a static Initialized property that always returns false.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour {
	public static bool Initialized {
		get {
			return false;
		}
	}
}
