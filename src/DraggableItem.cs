/*
 * Lets an inventory icon be hovered, clicked, dragged onto the paragraph area of the screen, or
 * inspected with the right mouse button. A press picks the icon up by moving it under the
 * paragraph highlight at 1.25 scale. A release without dragging puts it straight back, while
 * DragEnd decides whether a drop is allowed, refused or outside the zone, and starts one of three
 * animations. Update runs those animations frame by frame; when one finishes it returns the icon
 * to the parent captured in Awake and, unless a one-shot item is used up, fades it back in. While
 * an animation plays, animationType makes Select and Unselect ignore hover input.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DraggableItem : MonoBehaviour, IDragHandler
{
	public GameObject outline;
	/// <summary>
	/// Slot the icon was under at Awake. Every return path reparents to it, and Update compares
	/// against it to tell whether the icon is currently picked up.
	/// </summary>
	private Transform parent;
	private GameObject paragraphHighlight;

	/// <summary>
	/// True between DragBegin and DragEnd. Unpressed uses it to tell a plain click, which returns
	/// the icon at once, from the end of a drag, which DragEnd resolves.
	/// </summary>
	private bool dragging;

	[HideInInspector] public bool dragEnabled = true;

	private float toolTipTimer = 0.0f;
	/// <summary>
	/// Seconds the pointer must stay on a selected icon before Update shows the tooltip.
	/// </summary>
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
	private float time = 0.0f;
	/// <summary>
	/// FADE_OUT and SHRINK set this to 0.25 seconds on every frame they run; time counts up from 0
	/// after DragEnd or the end of a shake resets it.
	/// </summary>
	private float duration = 0.0f;

	// Shake animation variables
	private float shakeMagnitude = 10.0f;
	/// <summary>
	/// Shake state: the icon moves at shakeSpeed pixels per second between shakeCenterX minus and
	/// plus shakeCurrentMagnitude, and the magnitude halves after each full left-then-right swing
	/// until maxShakes swings are done.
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
		paragraphHighlight = FindObjectOfType<GameScreen>().paragraphHighlight;
	}

	private void HideToolTip()
	{
		toolTip = false;
		toolTipTimer = 0.0f;
		FindObjectOfType<ItemIconsManager>().HideToolTip();
	}

	public void Select()
	{
		if (animationType == AnimationType.NONE)
		{
			// The hover sound plays only while the paragraph highlight is hidden, so moving over
			// icons while one is being carried stays silent.
			if (!paragraphHighlight.activeSelf) { FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER_BUTTON); }

			toolTip = true;
			toolTipTimer = 0.0f;
			// The outline is moved under this icon and centred on it; Update later checks it is
			// still parented here before showing the tooltip.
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

	public void Watch()
	{
		HideToolTip();
		// The icon's position in ItemIconsManager is used directly as the index into
		// PlayerState.items, so the two lists must stay in the same order.
		int index = FindObjectOfType<ItemIconsManager>().GetIconIndex(GetComponent<Icon>());
		PlayerState playerState = FindObjectOfType<PlayerState>();
		ItemData itemData = playerState.items[index];
		Popup popup = FindObjectOfType<Popup>(true);
		popup.gameObject.SetActive(true);
		popup.Show(new PopupOptions
		{
			title = itemData.name,
			text = itemData.description,
			alignment = TextAlignmentOptions.Center,
			type = PopupType.OK,
			target1 = null,
			target2 = null
		});
	}

	public void Use()
	{
		FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.ICON_PICK_UP);
		HideToolTip();
		// Scale 1.25 marks a carried icon; the SHRINK animation starts from this same size.
		transform.localScale = Vector3.one * 1.25f;
		transform.SetParent(paragraphHighlight.transform);
		paragraphHighlight.SetActive(true);
	}

	/// <summary>
	/// A left press picks the icon up when dragging is allowed; otherwise, if the right button is
	/// held, the description popup opens.
	/// </summary>
	public void Pressed()
	{
		if (dragEnabled && Input.GetMouseButtonDown(0))
		{
			Use();
		}
		else if (Input.GetMouseButton(1))
		{
			Watch();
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
			// A release with no drag in progress is a plain click, so the icon goes straight back
			// to its slot at normal size; a drag release is left to DragEnd.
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
		// Position is read as screen pixels, matching OnDrag, which sets it from the pointer's
		// screen position. On a 1920 by 1080 screen the drop zone is x 384 to 940.8 and y 216 to
		// 961.2.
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
		// With a gamepad there is no mouse-up, so the drop is resolved whenever this is called.
		if (dragEnabled && (Input.GetMouseButtonUp(0) || ControllerManager.IsGamepadEnabled()))
		{
			dragging = false;
			time = 0.0f;
			if (IsOnParagraph())
			{
				// Allowed drops shrink away; refused drops add an error, play the mistake sound
				// and shake before fading back; drops outside the zone just fade back.
				if (FindObjectOfType<GameScreen>().
					CanUseItemWithParagraph(
						FindObjectOfType<ItemIconsManager>().
						GetIconIndex(GetComponent<Icon>())))
				{
					outline.SetActive(false);
					animationType = AnimationType.SHRINK;
				}
				else
				{
					FindObjectOfType<ScoreManager>().AddError();
					FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MISTAKE);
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
			// The highlight's first child is shown only while the icon is over the drop zone, and
			// it updates on every drag event.
			FindObjectOfType<GameScreen>().paragraphHighlight.transform.GetChild(0).gameObject.SetActive(IsOnParagraph());
		}
	}

	void Update()
	{
		InputManager inputManager = FindObjectOfType<InputManager>();
		// The tooltip timer runs only while the icon is selected, is sitting in its slot rather
		// than being carried, and holds the active outline. Once the timer passes 0.5 seconds,
		// ShowToolTip is called again on every frame.
		if (!inputManager.IsInputDisabled(false) &&
			toolTip &&
			transform.parent == parent &&
			outline.transform.parent == transform &&
			outline.activeSelf)
		{
			toolTipTimer += Time.deltaTime;
			if (toolTipTimer > toolTipMouseOverTime)
			{
				FindObjectOfType<ItemIconsManager>().ShowToolTip(GetComponent<Icon>());
			}
		}

		switch (animationType)
		{
			case AnimationType.NONE: 
			default:
				break;
			case AnimationType.FADE_OUT:
				duration = 0.25f;
				// Alpha is computed before time advances, so the first frame stays fully opaque.
				// With 0.1-second frames, alpha goes 1, 0.6, 0.2, and the animation ends on the
				// third frame when time reaches 0.3.
				float alpha = Mathf.Lerp(1.0f, 0.0f, time / duration);
				time += Time.deltaTime;
				Image icon = GetComponent<Image>();
				icon.color = new Vector4(icon.color.r, icon.color.g, icon.color.b, alpha);
				if (time >= duration)
				{
					animationType = AnimationType.NONE;
					transform.SetParent(parent);
					transform.localPosition = Vector3.zero;
					transform.localScale = Vector3.one;
					HideParagraphHighlight();
					StartCoroutine(FadeIconInItemSlot());
				}
				break;
			case AnimationType.SHAKE:
				// Example with magnitude 10: the icon moves left to center minus 10 and turns. It
				// then moves right to center plus 10, which counts one shake and halves the
				// magnitude to 5. It goes left to minus 5 and right to plus 5, completing the
				// second shake and switching to FADE_OUT. The clamp keeps it from overshooting
				// each turning point.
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
				// Scale shrinks from the 1.25 carried size to zero over the same 0.25 seconds as
				// the alpha.
				transform.localScale = Vector3.Lerp(Vector3.one * 1.25f, Vector3.zero, time / duration);
				icon = GetComponent<Image>();
				icon.color = new Vector4(icon.color.r, icon.color.g, icon.color.b, alpha);
				time += Time.deltaTime;
				if (time >= duration)
				{
					animationType = AnimationType.NONE;
					transform.SetParent(parent);
					transform.localPosition = Vector3.zero;
					transform.localScale = Vector3.one;
					HideParagraphHighlight();
					GameScreen gameScreen = FindObjectOfType<GameScreen>();
					ItemIconsManager iconManager = FindObjectOfType<ItemIconsManager>();
					// One-shot items are deactivated after use; others are unselected and faded
					// back into their slot. In both cases the paragraph is then unlocked.
					if (gameScreen.IsItemOneShot(iconManager.GetIconIndex(GetComponent<Icon>())))
					{
						gameObject.SetActive(false);
					}
					else
					{
						GetComponent<Icon>().Unselect();
						FadeInfo fadeInfo = new FadeInfo(fadeIn: true, enableAfterFadeIn: true);
						fadeInfo.fadingObjects.Add(gameObject);
						fadeInfo.duration = 0.25f;
						StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
					}
					FindObjectOfType<GameScreen>().UnlockParagraphWithItem();
				}
				break;
		}
	}

	private System.Collections.IEnumerator FadeIconInItemSlot()
	{
		FadeInfo fadeInfo = new FadeInfo(true, enableAfterFadeIn: true);
		fadeInfo.fadingObjects.Add(gameObject);
		fadeInfo.duration = 0.25f;
		yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
		// The focus hand-off waits until the fade-in coroutine completes, and it happens only when
		// a gamepad is enabled.
		if (ControllerManager.IsGamepadEnabled())
		{
			FindObjectOfType<ItemIconsManager>().GamepadGetFocus(gameObject, false);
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
