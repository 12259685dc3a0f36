/*
 * Lets a spirit icon be picked up and dragged onto a tower, moving the icon's parent container
 * rather than the icon itself. Awake records the container's parent, position and scale, and both
 * DragEnd and a plain click restore them. On drag end, EvocationTowerManager supplies the selected
 * tower; the spirit is placed there, or reset when no tower is selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DraggableSpirit : MonoBehaviour, IDragHandler
{
	private Transform defaultParent;
	private GameObject towersHighlight;

	private Vector3 defaultScale;
	private Vector3 defaultPosition;

	private bool dragging;

	void Awake()
	{
		// This is the container's own parent, because all movement is applied to transform.parent.
		defaultParent = transform.parent.parent;
		towersHighlight = FindObjectOfType<GameScreen>().towersHighlight;

		defaultScale = transform.parent.localScale;
		defaultPosition = transform.parent.localPosition;
	}

	public void Select()
	{
		// No hover sound or tooltip plays while a drag is in progress.
		if (!dragging)
		{
			FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER_BUTTON);
			FindObjectOfType<EvocationTowerManager>().ShowTooltip(gameObject);
		}
	}

	public void Unselect()
	{
		FindObjectOfType<EvocationTowerManager>().HideTooltip();
	}

	public void DragBegin()
	{
		if (Input.GetMouseButton(0))
		{
			FindObjectOfType<EvocationTowerManager>().HideTooltip();
			dragging = true;
		}
	}

	public void DragEnd()
	{
		if (Input.GetMouseButtonUp(0) || ControllerManager.IsGamepadEnabled())
		{
			dragging = false;

			// The container is restored before the tower check, so it is back in place whichever
			// branch follows.
			transform.parent.SetParent(defaultParent);
			transform.parent.localPosition = defaultPosition;
			transform.parent.localScale = defaultScale;

			Transform selectedTower = FindObjectOfType<EvocationTowerManager>().GetSelectedTower();
			if (selectedTower != null)
			{
				FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.ICON_RELEASE);
				FindObjectOfType<EvocationTowerManager>().PlaceSpirit(selectedTower);
			}
			else
			{
				FindObjectOfType<EvocationTowerManager>().ResetSpirit();
			}
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (Input.GetMouseButton(0))
		{
			transform.parent.localScale = defaultScale * 1.25f;
			transform.parent.position = eventData.position;
			FindObjectOfType<EvocationTowerManager>().HighlightTower(gameObject);
		}
	}

	public void Use()
	{
		FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.ICON_PICK_UP);
		FindObjectOfType<EvocationTowerManager>().HideTooltip();
		transform.parent.localScale = defaultScale * 1.25f;
		transform.parent.SetParent(towersHighlight.transform);
		towersHighlight.SetActive(true);
	}

	public void Pressed()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Use();
		}
	}

	public void Unpressed()
	{
		// Only a click without a drag returns the container here; a drag release is handled by
		// DragEnd.
		if (!dragging)
		{
			if (Input.GetMouseButtonUp(0))
			{
				transform.parent.SetParent(defaultParent);
				transform.parent.localPosition = defaultPosition;
				transform.parent.localScale = defaultScale;
				HideTowersHighlight();
			}
		}
	}

	private void HideTowersHighlight()
	{
		towersHighlight.SetActive(false);
	}
}
