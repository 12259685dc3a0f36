/*
 * Gives a power icon the same pick-up, drag-and-drop and animation behaviour as an item icon, but
 * sends tooltip and index calls to SpiritTextsManager. Before the paragraph check, its icon index
 * is offset by 14, and it has no right-click inspection. It records its local position in Awake
 * and restores that position, not zero, whenever it returns to its slot. A successful drop always
 * fades the icon back in and then unlocks the paragraph; the icon is never deactivated.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DraggablePower : MonoBehaviour, IDragHandler
{
	public GameObject outline;
	private Transform parent;
	private GameObject paragraphHighlight;

	/// <summary>
	/// Set by DragBegin and cleared by DragEnd; while it is true, Unpressed leaves the icon where
	/// it is.
	/// </summary>
	private bool dragging;

	[HideInInspector] public bool dragEnabled = true;

	private float toolTipTimer = 0.0f;
	private float toolTipMouseOverTime = 0.5f;
	private bool toolTip = false;

	private enum AnimationType
	{
		NONE      = 0,
		SHRINK    = 1,
		FADE_OUT  = 2,
		SHAKE     = 3,
	}

	private AnimationType animationType = AnimationType.NONE;
	/// <summary>
	/// Local position inside the slot, captured at Awake; FADE_OUT and SHRINK put the icon back
	/// here.
	/// </summary>
	private Vector3 slotPosition;
	private float time = 0.0f;
	private float duration = 0.0f;

	// Shake animation variables
	private float shakeMagnitude = 10.0f;
	/// <summary>
	/// Shake state: the icon moves at shakeSpeed pixels per second between shakeCenterX minus and
	/// plus shakeCurrentMagnitude. Each completed rightward swing halves the magnitude, and after
	/// maxShakes swings the icon fades out.
	/// </summary>
	private float shakeDirection = 0.0f;
	private float shakeCenterX = 0.0f;
	private float shakeSpeed = 500.0f;
	private float shakeCurrentMagnitude = 0.0f;
	private int numShakes = 0;
	private int maxShakes = 2;

	void Awake()
	{
		parent = transform.parent;
		slotPosition = transform.localPosition;
		paragraphHighlight = FindObjectOfType<GameScreen>().paragraphHighlight;
	}

	private void HideToolTip()
	{
		toolTip = false;
		toolTipTimer = 0.0f;
		FindObjectOfType<SpiritTextsManager>().HideToolTip();
	}

	public void Select()
	{
		if (animationType == AnimationType.NONE)
		{
			// Stays silent while the paragraph highlight is showing, which Use turns on when an
			// icon is picked up.
			if (!paragraphHighlight.activeSelf) { FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER_BUTTON); }

			toolTip = true;
			toolTipTimer = 0.0f;
			outline.transform.SetParent(transform);
			outline.transform.localPosition = Vector3.zero;
			outline.SetActive(true);
		}
	}

	public void Unselect()
	{
		if (animationType == AnimationType.NONE)
		{
			HideToolTip();
			outline.SetActive(false);
		}
	}

	public void Use()
	{
		FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.ICON_PICK_UP);
		HideToolTip();
		transform.localScale = Vector3.one * 1.25f;
		// A carried icon sits under the paragraph highlight at 1.25 scale; every return path
		// restores its parent and scale.
		transform.SetParent(paragraphHighlight.transform);
		paragraphHighlight.SetActive(true);
	}

	/// <summary>
	/// Only a left press while dragging is enabled does anything here.
	/// </summary>
	public void Pressed()
	{
		if (dragEnabled && Input.GetMouseButtonDown(0))
		{
			Use();
		}
	}

	private void HideParagraphHighlight()
	{
		paragraphHighlight.SetActive(false);
		paragraphHighlight.transform.GetChild(0).gameObject.SetActive(false);
	}

	public void Unpressed()
	{
		if (dragEnabled && Input.GetMouseButtonUp(0))
		{
			// A release without a drag returns the icon at once; a drag release is resolved by
			// DragEnd instead.
			if (!dragging)
			{
				transform.localScale = Vector3.one;
				transform.SetParent(parent);
				HideParagraphHighlight();
			}
		}
	}

	public void DragBegin()
	{
		if (dragEnabled && Input.GetMouseButton(0))
		{
			HideToolTip();
			dragging = true;
		}
	}

	private bool IsOnParagraph()
	{
		// Position is treated as screen pixels. The drop zone spans 20 to 49 percent of the width
		// and 20 to 89 percent of the height, for example x 384 to 940.8 on a 1920-wide screen.
		float relativeX = transform.position.x / Screen.width;
		float relativeY = transform.position.y / Screen.height;
		return 
			(relativeX >= 0.20f && 
			 relativeX <= 0.49f && 
			 relativeY >= 0.20f && 
			 relativeY <= 0.89f);
	}

	public void DragEnd()
	{
		// Gamepad input skips the mouse-up check.
		if (dragEnabled && (Input.GetMouseButtonUp(0) || ControllerManager.IsGamepadEnabled()))
		{
			dragging = false;
			time = 0.0f;
			if (IsOnParagraph())
			{
				// The index is shifted by 14 before the paragraph check, so icon index 2 is
				// checked as 16.
				int spiritPowerIndex = 14 + FindObjectOfType<SpiritTextsManager>().GetIconIndex(GetComponent<Icon>());
				if (FindObjectOfType<GameScreen>().CanUseItemWithParagraph(spiritPowerIndex))
				{
					outline.SetActive(false);
					animationType = AnimationType.SHRINK;
				}
				else
				{
					// A refused drop adds an error and starts the shake from the current x, moving
					// left first at full magnitude.
					FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MISTAKE);
					FindObjectOfType<ScoreManager>().AddError();
					animationType = AnimationType.SHAKE;
					shakeCenterX = transform.position.x;
					shakeDirection = -1.0f;
					shakeCurrentMagnitude = shakeMagnitude;
					numShakes = 0;
					outline.SetActive(false);
				}
			}
			else
			{
				FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.ICON_RELEASE);
				outline.SetActive(false);
				animationType = AnimationType.FADE_OUT;
			}
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (dragEnabled && Input.GetMouseButton(0))
		{
			transform.localScale = Vector3.one * 1.25f;
			transform.position = eventData.position;
			// The highlight's first child is shown only while the icon is inside the drop zone.
			FindObjectOfType<GameScreen>().paragraphHighlight.transform.GetChild(0).gameObject.SetActive(IsOnParagraph());
		}
	}

	void Update()
	{
		InputManager inputManager = FindObjectOfType<InputManager>();
		// The tooltip timer advances only while input is enabled and the icon is selected, sitting
		// in its slot, and holding the active outline.
		if (!inputManager.IsInputDisabled(false) &&
			toolTip &&
			transform.parent == parent &&
			outline.transform.parent == transform &&
			outline.activeSelf)
		{
			toolTipTimer += Time.deltaTime;
			if (toolTipTimer > toolTipMouseOverTime)
			{
				FindObjectOfType<SpiritTextsManager>().ShowToolTip(GetComponent<Icon>());
			}
		}

		switch (animationType)
		{
			case AnimationType.NONE: 
			default:
				break;
			case AnimationType.FADE_OUT:
				duration = 0.25f;
				// Alpha is set before time advances; once time reaches 0.25, the icon is reset to
				// its slot and FadeIconInPowerSlot fades it back in.
				float alpha = Mathf.Lerp(1.0f, 0.0f, time / duration);
				time += Time.deltaTime;
				Image icon = GetComponent<Image>();
				icon.color = new Vector4(icon.color.r, icon.color.g, icon.color.b, alpha);
				if (time >= duration)
				{
					animationType = AnimationType.NONE;
					transform.SetParent(parent);
					transform.localPosition = slotPosition;
					transform.localScale = Vector3.one;
					HideParagraphHighlight();
					StartCoroutine(FadeIconInPowerSlot());
				}
				break;
			case AnimationType.SHAKE:
				// Moves left to center minus magnitude, then right to center plus magnitude; each
				// rightward turn halves the magnitude (10, then 5), and the second one ends the
				// shake.
				float x = transform.position.x + shakeDirection * shakeSpeed * Time.deltaTime;
				x = Mathf.Clamp(x, shakeCenterX - shakeCurrentMagnitude, shakeCenterX + shakeCurrentMagnitude);
				transform.position = new Vector3(x, transform.position.y, transform.position.z);
				if (shakeDirection == -1.0f && transform.position.x <= shakeCenterX - shakeCurrentMagnitude)
				{
					shakeDirection = 1.0f;
				}
				else if (shakeDirection == 1.0f && transform.position.x >= shakeCenterX + shakeCurrentMagnitude)
				{
					numShakes++;
					shakeDirection = -1.0f;
					shakeCurrentMagnitude *= 0.5f;
				}
				if (numShakes == maxShakes)
				{
					time = 0.0f;
					animationType = AnimationType.FADE_OUT;
				}
				break;
			case AnimationType.SHRINK:
				duration = 0.25f;
				alpha = Mathf.Lerp(1.0f, 0.0f, time / duration);
				// Scale and alpha fall together from the carried 1.25 size to zero. At the end,
				// the icon is restored, unselected and faded in again, and the paragraph is
				// unlocked.
				transform.localScale = Vector3.Lerp(Vector3.one * 1.25f, Vector3.zero, time / duration);
				icon = GetComponent<Image>();
				icon.color = new Vector4(icon.color.r, icon.color.g, icon.color.b, alpha);
				time += Time.deltaTime;
				if (time >= duration)
				{
					animationType = AnimationType.NONE;
					transform.SetParent(parent);
					transform.localPosition = slotPosition;
					transform.localScale = Vector3.one;
					HideParagraphHighlight();
					GetComponent<Icon>().Unselect();
					FadeInfo fadeInfo = new FadeInfo(fadeIn: true, enableAfterFadeIn: true);
					fadeInfo.fadingObjects.Add(gameObject);
					fadeInfo.duration = 0.25f;
					StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
					FindObjectOfType<GameScreen>().UnlockParagraphWithItem();
				}
				break;
		}
	}

	private System.Collections.IEnumerator FadeIconInPowerSlot()
	{
		FadeInfo fadeInfo = new FadeInfo(true, enableAfterFadeIn: true);
		fadeInfo.fadingObjects.Add(gameObject);
		fadeInfo.duration = 0.25f;
		yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
		// Gamepad focus returns to this icon only after the fade-in coroutine completes.
		if (ControllerManager.IsGamepadEnabled())
		{
			FindObjectOfType<SpiritTextsManager>().GamepadGetFocus(gameObject, false);
		}
	}

	private void FadedIn()
	{
		Select();
	}

	private void FadedOut()
	{
		Unselect();
	}
}
