using UnityEngine;

public class DropCapManager : MonoBehaviour
{
	private Sprite[] dropCapSprites;

	public void LoadSprites()
	{
		// Load all sprites in Resources/DropCaps folder, even those in subfolders
		dropCapSprites = Resources.LoadAll<Sprite>("DropCaps");
	}

	public Sprite GetSprite(char c)
	{
		// The index assumes uppercase A-Z loaded in order: 'A' is 0 and 'C' is 2; any other
		// character falls outside.
		return dropCapSprites[c - 65];
	}
}
