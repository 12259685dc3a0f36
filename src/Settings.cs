/*
 * Serializable player options: volumes, display, tutorial, input and language.
 */
using UnityEngine;

[System.Serializable]
public class Settings {
	public float volumeValue;
    public float sfxVolume;
    public bool fullScreenOn;
    public bool tutorialOn;
    public int input;
    public int language;
}
