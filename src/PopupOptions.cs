using UnityEngine;
using UnityEngine.Events;
using TMPro;

// JSON resource: "title": "title",   "text": "text", "alignment": "center/left/right",  "caption": "optional caption unless type==OK"
public struct PopupOptions
{  
	/// <summary>
	/// As a struct, each assignment copies these options, and an unset field keeps its default:
	/// null strings and targets, and type OK.
	/// </summary>
	public string title;
	public string text;
	public TextAlignmentOptions alignment;
	/// <summary>
	/// The default value selects OK, which uses only target1 and message1.
	/// </summary>
	public PopupType type;
	public GameObject target1;  // target2: only used if type==OK_AND_CANCEL, in which case target1 will be triggered by OK and target2 by Cancel
	public GameObject target2;
	public string message1; // message to be sent to target1 upon OK
	public string message2; // message to be sent to target2 upon Cancel
}
