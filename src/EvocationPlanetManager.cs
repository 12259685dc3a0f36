/*
 * Runs a planet-choice puzzle. Clicking any planet fades OK in, and OK checks which planet the
 * ButtonsGroup has selected. The planet at index 5 is accepted: it shrinks and fades, and the game
 * screen moves to paragraphToUnlock. Any other choice counts an error and shakes that planet with
 * input disabled. Hovering shows a three-part tooltip sized to the planet's localized name, and
 * gamepad navigation moves a pointer over uiItems and passes focus to the right page at the edge.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using System.Collections;
using TMPro;
using System.Collections.Generic;

public class EvocationPlanetManager : MonoBehaviour {

	/// <summary>
	/// Same shake tuning as the name panel: 10-unit first swing, 500 units per second, two full
	/// swings.
	/// </summary>
	private float shakeMagnitude = 10.0f;
	private float shakeSpeed = 500.0f;
	private int maxShakes = 2;

	public GameObject okButton;
	public GameObject toolTip;
	public int paragraphToUnlock;
	public GameObject[] planets;
	public TextMeshProUGUI title;
	/// <summary>
	/// These four are filled in Awake from the tooltip's children, not from the Inspector.
	/// </summary>
	[HideInInspector] public RectTransform toolTipLeftSide;
	[HideInInspector] public RectTransform toolTipMiddle;
	[HideInInspector] public RectTransform toolTipRightSide;
	[HideInInspector] public TextMeshProUGUI toolTipText;

	private float time;
	private float duration;
	private float shakeDirection;
	private float shakeCenterX;
	private float shakeCurrentMagnitude;
	private int numShakes;
	private GameObject selectedUiItem;
	public List<GameObject> uiItems;

	public void Awake() {			
		// Depends on child order: left cap, middle, right cap, with the text as the middle's first
		// child.
		toolTipLeftSide = toolTip.transform.GetChild(0).GetComponent<RectTransform>();
		toolTipMiddle = toolTip.transform.GetChild(1).GetComponent<RectTransform>();
		toolTipRightSide = toolTip.transform.GetChild(2).GetComponent<RectTransform>();
		toolTipText = toolTipMiddle.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
	}

	public void Init() {
		// The title is entry 8 of the localized titles; each planet loses its current mark and is
		// rescaled to 3.3.
		title.text = FindObjectOfType<LocalizableTextsManager>(true).GetLocalizableTexts().titles[8];
		title.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
		okButton.gameObject.SetActive(false);
		for (int i = 0; i < planets.Length; i++) {
			planets[i].GetComponent<PageButton>().UnsetCurrent();
			planets[i].transform.localScale = 3.3f * Vector3.one;
		}
	}
	
	public void Fade(FadeInfo fadeInfo) {
        Image[] images = gameObject.GetComponentsInChildren<Image>(true);
        for (int i = 0; i < images.Length; i++) {
            // Hidden OK stays out of the fade so it does not appear early; all texts are faded.
            if (images[i].gameObject != okButton || okButton.activeSelf) {
                fadeInfo.fadingObjects.Add(images[i].gameObject);
            }
        }

        TextMeshProUGUI[] texts = gameObject.GetComponentsInChildren<TextMeshProUGUI>(true);
        for (int i = 0; i < texts.Length; i++) {
            fadeInfo.fadingObjects.Add(texts[i].gameObject);
        }
    }

	/// <summary>
	/// Linear search by reference; returns -1 when the object is not in planets.
	/// </summary>
	private int GetPlanetIndex(GameObject planet) {
		for (int i = 0; i < planets.Length; i++) {
			if (planets[i] == planet) {
				return i;
			}
		}
		return -1;
	}

	public void Reset() {
		Init();
	}

	public void ShowTooltip(GameObject planet) {
		// While a tooltip is showing, further calls are ignored until HideTooltip runs.
		if (toolTip.activeSelf) {
			return;
		}
		int index = GetPlanetIndex(planet);
		// Placed 28 units above the planet; the text is the localized name at the planet's index
		// in planets.
		toolTip.transform.position = planet.transform.position + Vector3.up * 28.0f;
		toolTip.SetActive(true);
		toolTipLeftSide.gameObject.SetActive(true);
		toolTipMiddle.gameObject.SetActive(true);
		toolTipRightSide.gameObject.SetActive(true);
		toolTipText.gameObject.SetActive(true);
		toolTipText.text = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().planets[index];
		toolTipText.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);

		// Stretches the middle to the text's preferred width and places the right cap after it,
		// e.g. width 80 with a 6-wide cap gives x 92.
		Vector2 size = toolTipMiddle.sizeDelta;
		toolTipMiddle.sizeDelta = new Vector2(toolTipText.preferredWidth, size.y);
		Vector2 position = toolTipRightSide.anchoredPosition;
		toolTipRightSide.anchoredPosition = new Vector3(toolTipMiddle.sizeDelta.x + toolTipRightSide.sizeDelta.x*2.0f, position.y, 0.0f);		
	}

	public void HideTooltip() {
		toolTip.SetActive(false);
	}

	public void SelectPlanet(GameObject button) {
		// Only the first selection fades OK in; later clicks only change the ButtonsGroup
		// selection.
		if (!okButton.activeSelf) {
			StartCoroutine(Show());
		}
	}

	private IEnumerator Show() {
		FadeInfo fade1 = new FadeInfo(true, 0.5f, true);
		fade1.duration = 0.25f;
		fade1.fadingObjects.Add(okButton);
		yield return FindObjectOfType<FadeManager>().Fade(fade1);
	}

	private void OkSelected() {
		int index = GetPlanetIndex(GetComponent<ButtonsGroup>().SelectedButton());
		// Index 5 is the only accepted planet.
		if (index == 5) {
			StartCoroutine(Shrink(planets[index].transform));
		} else {
			FindObjectOfType<ScoreManager>().AddError();
			StartCoroutine(Shake(planets[index].transform));
		}
	}
	
	/// <summary>
	/// Same shrinking swing as the name panel's Shake, applied to the chosen planet; input is
	/// re-enabled at the end, but gamepad focus is not picked again here.
	/// </summary>
	private IEnumerator Shake(Transform planetTransform) {
		FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MISTAKE);

		shakeCenterX = planetTransform.position.x;
		shakeDirection = -1.0f;
		shakeCurrentMagnitude = shakeMagnitude;
		numShakes = 0;
		
		FindObjectOfType<InputManager>().DisableAll();
        
        while (true) {
            // Note: we update the position directly instead of using a translation so that the shake is framerate-independent
            float shakeX = planetTransform.position.x + shakeDirection * shakeSpeed * Time.deltaTime;
            shakeX = Mathf.Clamp(shakeX, shakeCenterX - shakeCurrentMagnitude, shakeCenterX + shakeCurrentMagnitude);

            planetTransform.position = new Vector3(shakeX, planetTransform.position.y, planetTransform.position.z);
            
            if (shakeDirection == -1.0f && planetTransform.position.x <= (shakeCenterX - shakeCurrentMagnitude)) {
                shakeDirection = 1.0f;
            } else if (shakeDirection == 1.0f && planetTransform.position.x >= (shakeCenterX + shakeCurrentMagnitude)) {
                numShakes++;
                shakeDirection = -1.0f;
                shakeCurrentMagnitude *= 0.5f;
            }            

            if (numShakes == maxShakes) {
                shakeCurrentMagnitude = shakeMagnitude;
                planetTransform.position = new Vector3(shakeCenterX, planetTransform.position.y, planetTransform.position.z);
                FindObjectOfType<InputManager>().EnableAll();
                yield break;
            }

            yield return null;
        }
	}

	/// <summary>
	/// Hides the pointer, blocks input and plays the evocation sound. Over 0.25 seconds the planet
	/// scales from 1.25 to zero while its alpha falls from 1 to 0, e.g. halfway it is at scale
	/// 0.625 and alpha 0.5. It then waits for a FadeManager fade of the planet and for GameScreen
	/// to switch to paragraphToUnlock.
	/// </summary>
	private IEnumerator Shrink(Transform planetTransform) {	
		
		if (ControllerManager.IsGamepadEnabled()) {
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
		}
		
		duration = 0.25f;
		time = 0;
		FindObjectOfType<InputManager>().DisableAll();
		FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.EVOCATION);
		while (true) {
			float alpha = Mathf.Lerp(1.0f, 0.0f, time/duration);
			planetTransform.localScale = Vector3.Lerp(1.25f*Vector3.one, Vector3.zero, time/duration);
			Image image = planetTransform.GetComponent<Image>();
			image.color = new Vector4(image.color.r, image.color.g, image.color.b, alpha);
			time += Time.deltaTime;
			if (time >= duration) {
				FadeInfo fade1 = new FadeInfo(true, 0.5f, true);
				fade1.fadingObjects.Add(planetTransform.gameObject);
				fade1.duration = 0.25f;
				yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fade1));
			    yield return StartCoroutine(FindObjectOfType<GameScreen>().SetCurrentParagraph(paragraphToUnlock));
				yield break;
			} 
			yield return null;
		}
	}
	
	/// <summary>
	/// Pointer sits 20 units right of and 20 below the item. Only the animated path sends Select,
	/// so the other callers send it before calling.
	/// </summary>
	private IEnumerator UpdatePointer(bool animate) {
        Vector2 pos = selectedUiItem.transform.position + new Vector3(20.0f, -20.0f, 0.0f);

        if (animate) {
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(pos));
			selectedUiItem.SendMessage("Select");
        } else {
            FindObjectOfType<ControllerManager>().MovePointer(pos);
        }
	}

	private void GamepadRestore() {
		GamepadGetFocus();
	}
	
	/// <summary>
	/// Default focus: the given item, else OK if shown, else the first planet.
	/// </summary>
	public void GamepadGetFocus(GameObject itemWithFocus = null, bool animate = false) {
		ControllerManager.currentTarget = gameObject;
		FindObjectOfType<ControllerManager>().SetPointerVisible(true);

		if (itemWithFocus != null) {
			selectedUiItem = itemWithFocus;
		} else if (okButton.activeSelf) {
			selectedUiItem = okButton;
		} else {
			selectedUiItem = planets[0].gameObject;
		}

		if (animate) {
			StartCoroutine(UpdatePointer(true));
		} else {
			selectedUiItem.SendMessage("Select");
			StartCoroutine(UpdatePointer(false));
		}
	}
	
	/// <summary>
	/// Entry point when focus arrives from another page: picks the nearest item from fromUiItem in
	/// the stick direction, or falls back to the default focus if none lies that way.
	/// </summary>
	public void GamepadGetFocus(Vector2 direction, GameObject fromUiItem) {
		ControllerManager.currentTarget = gameObject;
		GameObject newSelectedUiItem = ControllerManager.GetNearestUiItem(direction, fromUiItem, uiItems);
		if (newSelectedUiItem != null) {
			selectedUiItem = newSelectedUiItem;
			selectedUiItem.SendMessage("Select");
			StartCoroutine(UpdatePointer(false));
		} else {
			GamepadGetFocus();
		}
	}
 	
	private void GamepadOk() {
 		if (selectedUiItem != null) {
     		// Click is sent to the selected item; nothing happens when none is selected.
     		selectedUiItem.SendMessage("Click");
 		}
 	}
 	
	void Update() {
		if (FindObjectOfType<InputManager>().IsInputDisabled(false)) {
			return;
		}

		// Same stick handling as the name panel: throttled by SkipFrame, moves to the nearest item
		// in the stick direction, and hands over to GameScreenPageRight when the stick points
		// right with nothing there.
		if (ControllerManager.IsGamepadEnabled() && ControllerManager.currentTarget == gameObject) {
			Vector2 dir = Gamepad.current.leftStick.value.normalized;

			if (dir != Vector2.zero) {
				if (ControllerManager.SkipFrame()) {
					return;
				}
			} else {
				ControllerManager.ResetTimer();
				return;
			}
			
			GameObject newSelectedUiItem = ControllerManager.GetNearestUiItem(dir, selectedUiItem, uiItems);
			if (newSelectedUiItem != null) {
				selectedUiItem.SendMessage("Unselect");
				selectedUiItem = newSelectedUiItem;
				StartCoroutine(UpdatePointer(true));
			} else if (ControllerManager.IsRightDirection(dir)) {
				selectedUiItem.SendMessage("Unselect");
				FindObjectOfType<GameScreenPageRight>().GamepadGetFocus(dir, selectedUiItem);
			}
		}
	}
	
	private void GamepadPageButtonRight() {
		selectedUiItem.SendMessage("Unselect");
		FindObjectOfType<GameScreenPageRight>().GamepadPageButtonRight();
	}
 	
	private void GamepadPageButtonLeft() {
		selectedUiItem.SendMessage("Unselect");
		FindObjectOfType<GameScreenPageRight>().GamepadPageButtonLeft();
	}

	private void OpenMenu() {
		if (FindAnyObjectByType<GameScreen>().CurrentPage() == PageType.OPTIONS) {
			return;
		}
		// The pointer is hidden only when an item was selected.
		if (selectedUiItem != null) {
			selectedUiItem.SendMessage("Unselect");
			FindObjectOfType<ControllerManager>().SetPointerVisible(false);
		}
		StartCoroutine(FindObjectOfType<GameScreen>().ShowOptions());
	}
}
