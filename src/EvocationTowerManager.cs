/*
 * Runs a puzzle in which six planet spirits are dragged one by one onto towers under four
 * successive crowns, then checked against per-tower answer arrays. Init lays out the answers of
 * crowns already solved and the empty slots for the current one. PlaceSpiritCoroutine fills or
 * swaps a slot and advances spiritsToPlace and currentPlanetIndex. OkSelected then either shakes
 * the wrong layout and refills the queue, or moves on through Shrink or UnlockParagraph. Most
 * visual changes go through FadeManager coroutines, which are started in sequence with yield. A
 * gamepad path mirrors the mouse flow by moving a pointer across uiItems and driving the drag with
 * the stick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;

public class EvocationTowerManager : MonoBehaviour
{
	/// <summary>
	/// Buttons and tooltip shown over the puzzle; the tooltip's three children are cached in Awake.
	/// </summary>
	[Header("POINTER")]
	public GameObject okButton;
	public GameObject toolTip;
	public GameObject resetButton;

	[Header("OPTIONS")]
	public int maraxParagraphToUnlock;
	public int buerParagraphToUnlock;

	[Header("GAME LOGIC")]
	public GameObject[] towers;
	public GameObject[] outlines;
	/// <summary>
	/// planets[i] and selectedPlanets[i] are the normal and selected sprites of planet index i, the
	/// value stored in spiritsToPlace and in the answer arrays.
	/// </summary>
	public Sprite[] planets;
	public Sprite[] selectedPlanets;
	/// <summary>
	/// Indexed by crown: 0 kings, 1 marquis, 2 princes, 3 dukes. Crown identity is found by
	/// comparing a slot's sprite with these.
	/// </summary>
	public Sprite[] crowns;
	/// <summary>
	/// Answer arrays indexed by tower: the planet index each tower must hold under that crown.
	/// OkSelected compares against them, and Init uses them to redraw solved crowns.
	/// </summary>
	public int[] kings;
	public int[] marquis;
	public int[] princes;
	public int[] dukes;
	/// <summary>
	/// The draggable crown shown before placement. Its child 0 carries the planet image and an
	/// Icon.
	/// </summary>
	public GameObject spiritToPlace;
	/// <summary>
	/// Vertical local offset of the planet inside the crown sprite, indexed by crown.
	/// </summary>
	public float[] offsets;

	[HideInInspector] public RectTransform toolTipLeftSide;
	[HideInInspector] public RectTransform toolTipMiddle;
	[HideInInspector] public RectTransform toolTipRightSide;
	[HideInInspector] public TextMeshProUGUI toolTipText;
	/// <summary>
	/// Crown currently being solved. It rises by one in Shrink, and from 1 to 2 in UnlockParagraph.
	/// </summary>
	[HideInInspector] public int currentCrownIndex;

	public TextMeshProUGUI title;

	/// <summary>
	/// Shake tuning: the half-width in pixels of the first swing, the speed in pixels per second,
	/// and the number of full right swings before stopping.
	/// </summary>
	private float shakeMagnitude = 10f;
    private float shakeSpeed = 500f;
	private int maxShakes = 2;
	/// <summary>
	/// Planet indices not yet placed for the current crown. Element 0 is the next one offered after
	/// a fresh placement.
	/// </summary>
	private List<int> spiritsToPlace = new List<int>();
	private float time;
	private float duration;
	private float shakeDirection;
	private float shakeCurrentMagnitude;
	private int numShakes;
	/// <summary>
	/// Planet index currently shown on spiritToPlace.
	/// </summary>
	private int currentPlanetIndex;

	/// <summary>
	/// Candidates for gamepad navigation. selectedUiItem is the one holding focus.
	/// </summary>
	public List<GameObject> uiItems; // All possible candidates for gamepad
	private GameObject selectedUiItem;

	// Initialisations

	public void Awake()
	{
		// Relies on a fixed child order of the tooltip: left cap, middle, right cap, with the text
		// as the middle's first child.
		toolTipLeftSide = toolTip.transform.GetChild(0).GetComponent<RectTransform>();
		toolTipMiddle 	= toolTip.transform.GetChild(1).GetComponent<RectTransform>();
		toolTipRightSide = toolTip.transform.GetChild(2).GetComponent<RectTransform>();
		toolTipText = toolTipMiddle.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
	}

	/// <summary>
	/// Reset button handler. It runs as a coroutine so the fade-out can finish before the first
	/// planet fades back in.
	/// </summary>
	private void ClickReset()
	{
		StartCoroutine(ClickResetCoroutine());
	}

	private IEnumerator ClickResetCoroutine()
	{
		// Reset current spirits to place
		currentPlanetIndex = 0;
		spiritsToPlace.Clear();
		// Refills the queue with planet indices 0 to 5 in order, matching currentPlanetIndex = 0.
		for (int i = 0; i < 6; ++i)
		{
			spiritsToPlace.Add(i);
		}
		// Fade all crown spirits
		FadeInfo fadeInfo = new FadeInfo(fadeIn:true, duration:0.5f);
		// Overrides the constructor values: the first pass fades out over 0.25 s.
		fadeInfo.fadeIn = false;
        fadeInfo.duration = 0.25f;
		// The OK button is faded only when visible. The reset button itself always fades out, and
		// it returns on the next first placement when the queue count is six again.
		if (okButton.activeSelf)
		{
			fadeInfo.fadingObjects.Add(okButton);
		}
		fadeInfo.fadingObjects.Add(resetButton);
		// Only active slots of the current crown are collected, so slots never filled are not
		// faded.
		List<Transform> spirits = GetSpirits(currentCrownIndex, false);
		for (int i = 0; i < spirits.Count; ++i)
		{
			fadeInfo.fadingObjects.Add(spirits[i].gameObject);
			fadeInfo.fadingObjects.Add(spirits[i].GetChild(0).gameObject);
		}
		fadeInfo.fadingObjects.Add(spiritToPlace);
		fadeInfo.fadingObjects.Add(spiritToPlace.transform.GetChild(0).gameObject);
		yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
		// Show first planet on spirit to place
        fadeInfo.fadingObjects.Clear();
		fadeInfo.fadeIn = true;
		spiritToPlace.transform.GetChild(0).GetComponent<Image>().sprite = planets[0];
		spiritToPlace.transform.GetChild(0).GetComponent<Icon>().icon = planets[0];
		spiritToPlace.transform.GetChild(0).GetComponent<Icon>().selectedIcon = selectedPlanets[0];
		fadeInfo.fadingObjects.Add(spiritToPlace);
		fadeInfo.fadingObjects.Add(spiritToPlace.transform.GetChild(0).gameObject);
		yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
		// Gamepad
		if (ControllerManager.IsGamepadEnabled())
		{
			GamepadGetFocus();
		}
	}

	/// <summary>
	/// Full setup of the current crown. It hides the OK and reset buttons, refills the queue,
	/// deactivates every crown slot in all four crowns, and sets the title and draggable crown. It
	/// then re-activates and repositions earlier crowns' answers on each tower.
	/// </summary>
	public void Init()
	{
		// Early proof
		okButton.gameObject.SetActive(false);
		resetButton.gameObject.SetActive(false);
		// Reset current spirits to place
		currentPlanetIndex = 0;
		spiritsToPlace.Clear();
		for (int i = 0; i < 6; ++i)
		{
			spiritsToPlace.Add(i);
		}

		// Hide all crown spirits
		for (int i = 0; i < 4; ++i)
		{
			List<Transform> spirits = GetSpirits(i, false);
			for (int j = 0; j < spirits.Count; ++j)
			{
				spirits[j].gameObject.SetActive(false);
			}
		}
		// Title
		title.text = FindObjectOfType<LocalizableTextsManager>(true).GetLocalizableTexts().titles[9];
		// titles[9] is the entry this puzzle uses in the localised title list.
		title.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
		// Set initial desired crown
		spiritToPlace.SetActive(true);
		spiritToPlace.GetComponent<Image>().sprite = crowns[currentCrownIndex];
		spiritToPlace.GetComponent<Image>().SetNativeSize();
		Transform planet = spiritToPlace.transform.GetChild(0);
		planet.gameObject.SetActive(true);
		planet.GetComponent<Image>().sprite = planets[0];
		planet.GetComponent<Icon>().icon = planets[0];
		planet.GetComponent<Icon>().selectedIcon = selectedPlanets[0];
		// Lifts the planet so it sits on the crown artwork, for example offsets[2] for a prince
		// crown.
		planet.localPosition = Vector3.up * offsets[currentCrownIndex];

		for (int i = 0; i < towers.Length; ++i)
		{
			towers[i].SetActive(true);
			// Towers 1 and 5 get no layout here and are only activated. Every other tower gets the
			// scaled layout of the current crown.
			if (i == 1 || i == 5)
				continue;
			// Each case positions the current crown's empty slot without activating it, and shows
			// the answers of all lower crowns. For crown 2 the king goes 35 up, the marquis 35
			// down, and the empty prince slot sits in the centre, all at scale 0.15.
			switch (currentCrownIndex)
			{
				// Crowns of the kings
				case 0:
				{
					Transform spirit = GetSpirit(i, 0, true);
					spirit.localScale = Vector3.one * 0.25f;
					spirit.position = towers[i].transform.position;
					break;
				}
				// Crowns of the marquis
				case 1:
				{
					Transform spirit = GetSpirit(i, 0, true);
					spirit.localScale = Vector3.one * 0.20f;
					spirit.position = towers[i].transform.position + Vector3.up * 27.0f;
					spirit.gameObject.SetActive(true);
					spirit.GetChild(0).gameObject.SetActive(true);
					spirit.GetChild(0).GetComponent<Image>().sprite = planets[kings[i]];

					Transform spirit1 = GetSpirit(i, 1, true);
					spirit1.localScale = Vector3.one * 0.20f;
					spirit1.position = towers[i].transform.position - Vector3.up * 27.0f;
					break;
				}
				// Crowns of the princes
				case 2:
				{
					Transform spirit = GetSpirit(i, 0, true);
					spirit.localScale = Vector3.one * 0.15f;
					spirit.position = towers[i].transform.position + Vector3.up * 35.0f;
					spirit.gameObject.SetActive(true);
					spirit.GetChild(0).gameObject.SetActive(true);
					spirit.GetChild(0).GetComponent<Image>().sprite = planets[kings[i]];

					Transform spirit1 = GetSpirit(i, 1, true);
					spirit1.localScale = Vector3.one * 0.15f;
					spirit1.position = towers[i].transform.position - Vector3.up * 35.0f;
					spirit1.gameObject.SetActive(true);
					spirit1.GetChild(0).gameObject.SetActive(true);
					spirit1.GetChild(0).GetComponent<Image>().sprite = planets[marquis[i]];

					Transform spirit2 = GetSpirit(i, 2, true);
					spirit2.localScale = Vector3.one * 0.15f;
					spirit2.position = towers[i].transform.position;
					break;
				}
				// Crowns of the dukes
				case 3:
				{
					Transform spirit = GetSpirit(i, 0, true);
					spirit.localScale = Vector3.one * 0.15f;
					spirit.position = towers[i].transform.position + Vector3.up * 35.0f;
					spirit.gameObject.SetActive(true);
					spirit.GetChild(0).gameObject.SetActive(true);
					spirit.GetChild(0).GetComponent<Image>().sprite = planets[kings[i]];

					Transform spirit1 = GetSpirit(i, 1, true);
					spirit1.localScale = Vector3.one * 0.15f;
					spirit1.position = towers[i].transform.position - Vector3.up * 35.0f;
					spirit1.gameObject.SetActive(true);
					spirit1.GetChild(0).gameObject.SetActive(true);
					spirit1.GetChild(0).GetComponent<Image>().sprite = planets[marquis[i]];

					Transform spirit2 = GetSpirit(i, 2, true);
					spirit2.localScale = Vector3.one * 0.15f;
					spirit2.position = towers[i].transform.position + Vector3.left * 27.0f;
					spirit2.gameObject.SetActive(true);
					spirit2.GetChild(0).gameObject.SetActive(true);
					spirit2.GetChild(0).GetComponent<Image>().sprite = planets[princes[i]];

					Transform spirit3 = GetSpirit(i, 3, true);
					spirit3.localScale = Vector3.one * 0.15f;
					spirit3.position = towers[i].transform.position + Vector3.right * 29.5f;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Lighter variant called from Shrink after a crown is solved. It only scales and positions the
	/// slot of crownIndex on each tower except 1 and 5. Earlier spirits keep the places Shrink
	/// moved them to.
	/// </summary>
	public void Init(int crownIndex)
	{
		for (int i = 0; i < towers.Length; ++i)
		{
			if (i == 1 || i == 5)
				continue;
			switch (crownIndex)
			{
				// Crowns of the kings
				case 0:
				{
					Transform spirit = GetSpirit(i, 0, true);
					spirit.localScale = Vector3.one * 0.25f;
					spirit.position = towers[i].transform.position;
					break;
				}
				// Crowns of the marquis
				case 1:
				{
					Transform spirit1 = GetSpirit(i, 1, true);
					spirit1.localScale = Vector3.one * 0.20f;
					spirit1.position = towers[i].transform.position - Vector3.up * 27.0f;
					break;
				}
				// Crowns of the princes
				case 2:
				{
					Transform spirit2 = GetSpirit(i, 2, true);
					spirit2.localScale = Vector3.one * 0.15f;
					spirit2.position = towers[i].transform.position;
					break;
				}
				// Crowns of the dukes
				case 3:
				{
					Transform spirit3 = GetSpirit(i, 3, true);
					spirit3.localScale = Vector3.one * 0.15f;
					spirit3.position = towers[i].transform.position + Vector3.right * 29.5f;
					break;
				}
			}
		}
	}

	// Main logic

	public void Fade(FadeInfo fadeInfo)
	{
		// Fills the caller's FadeInfo with every Image under this object, skipping the OK button
		// while it is hidden, plus every text including inactive ones. It only collects objects;
		// the caller runs the fade.
		Image[] imagesToFade = gameObject.GetComponentsInChildren<Image>();
		for  (int i = 0; i < imagesToFade.Length; ++i)
		{
			if (imagesToFade[i].gameObject != okButton || okButton.activeSelf)
			{
				fadeInfo.fadingObjects.Add(imagesToFade[i].gameObject);
			}
		}
		TextMeshProUGUI[] textsToFade = gameObject.GetComponentsInChildren<TextMeshProUGUI>(true);
		for  (int i = 0; i < textsToFade.Length; ++i)
		{
			fadeInfo.fadingObjects.Add(textsToFade[i].gameObject);
		}
	}

	/// <summary>
	/// Reset only re-runs Init, so currentCrownIndex and the crowns already solved are kept.
	/// </summary>
	public void Reset()
	{
		Init();
	}

	/// <summary>
	/// spirit is a planet image, and its parent is the crown slot. The tooltip is placed above it,
	/// and the middle is sized to the text.
	/// </summary>
	public void ShowTooltip(GameObject spirit)
	{
		GameScreen gameScreen = FindObjectOfType<GameScreen>();
		
		if (gameScreen.towersHighlight.activeSelf || toolTip.activeSelf) // Bad practice, but there is no time left to find another way right now
			return;

		// Chooses the height by the slot scale that Init assigns: 0.25 gives 28, 0.20 gives 24 and
		// 0.15 gives 20. The check uses exact float equality, so any other scale gets 28.
		float yOffset = 28.0f;
		if (spirit.transform.parent.localScale.x == 0.20f)
		{
			yOffset = 24.0f;
		}
		else if (spirit.transform.parent.localScale.x == 0.15f)
		{
			yOffset = 20.0f;
		}
		toolTip.transform.position = spirit.transform.position + Vector3.up * yOffset;
        toolTip.SetActive(true);
		toolTipLeftSide.gameObject.SetActive(true);
		toolTipMiddle.gameObject.SetActive(true);
		toolTipRightSide.gameObject.SetActive(true);
		toolTipText.gameObject.SetActive(true);
		toolTipText.text = GetToolTipText(spirit.transform.parent.gameObject);
		toolTipText.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
		Vector2 middleSizeDelta = toolTipMiddle.sizeDelta;
		// Middle width follows the text. For example, text 100 wide and a right cap 10 wide give
		// the right cap an x of 100 + 2 * 10 = 120.
		toolTipMiddle.sizeDelta = new Vector2(toolTipText.preferredWidth, middleSizeDelta.y);
		Vector2 rightPosition = toolTipRightSide.anchoredPosition;
		toolTipRightSide.anchoredPosition = new Vector3(toolTipMiddle.sizeDelta.x + toolTipRightSide.sizeDelta.x * 2.0f, rightPosition.y, 0.0f);
	}

	/// <summary>
	/// Takes the crown slot. Its crown sprite picks the text list and its planet picks the entry.
	/// The draggable planet is read through Icon.icon; placed planets are read through their Image
	/// sprite.
	/// </summary>
	private string GetToolTipText(GameObject spirit)
	{
		LocalizableTextsManager localizableTextsManager = FindObjectOfType<LocalizableTextsManager>(true);

		int crownIndex = GetCrownIndex(spirit.GetComponent<Image>().sprite);
		int planetIndex;
		if (spirit.transform.GetChild(0).GetComponent<Icon>() != null)
		{
			planetIndex = GetPlanetIndex(spirit.transform.GetChild(0).GetComponent<Icon>().icon);
		}
		else
		{
			planetIndex = GetPlanetIndex(spirit.transform.GetChild(0).GetComponent<Image>().sprite);
		}
		// A crown sprite that matches no entry in crowns returns an empty string.
		switch (crownIndex)
		{
			// Crowns of the kings
			case 0: return localizableTextsManager.GetLocalizableTexts().kings[planetIndex];
			// Crowns of the marquis
			case 1: return localizableTextsManager.GetLocalizableTexts().marquis[planetIndex];
			// Crowns of the princes
			case 2: return localizableTextsManager.GetLocalizableTexts().princes[planetIndex];
			// Crowns of the dukes
			case 3: return localizableTextsManager.GetLocalizableTexts().dukes[planetIndex];
		}
		return "";
	}

	/// <summary>
	/// Leaves the tooltip up while the input mask object is active.
	/// </summary>
	public void HideTooltip()
	{
		// Bad practice, but there is no time left to find another way right now
		if (!FindObjectOfType<InputManager>().inputMask.activeSelf)
			toolTip.SetActive(false);
	}

	/// <summary>
	/// The button argument is not read. It only fades the OK button in, once, if it is hidden.
	/// </summary>
	public void SelectPlanet(GameObject button)
	{
		if (okButton.activeSelf)
			return;

		StartCoroutine(Show());
	}

	/// <summary>
	/// Called during a drag. Positions are divided by screen size so the 0.06 radius is a fraction
	/// of the screen. For example, on a 1920x1080 screen a spirit at (960,540) and a tower at
	/// (1020,540) are 0.031 apart, so that tower is outlined. Only the nearest tower within the
	/// radius stays outlined.
	/// </summary>
	public void HighlightTower(GameObject spirit)
	{
		float distance = float.PositiveInfinity;
		int closestTowerIndex = -1;
		Vector2 spiritToPlacePos = new Vector2(spirit.transform.position.x / Screen.width, spirit.transform.position.y / Screen.height);
		for (int i = 0; i < towers.Length; ++i)
		{
			outlines[i].SetActive(false);
			Vector2 towerPos = new Vector2(towers[i].transform.position.x / Screen.width, towers[i].transform.position.y / Screen.height);
			float currentDistance = Vector3.Distance(spiritToPlacePos, towerPos);
			if (currentDistance < 0.06f && currentDistance < distance)
			{
				closestTowerIndex = i;
				distance = currentDistance;
			}
		}
		if (closestTowerIndex != -1)
		{
			outlines[closestTowerIndex].SetActive(true);
		}
	}

	/// <summary>
	/// Returns the tower of the first active outline, or null when nothing was within range.
	/// </summary>
	public Transform GetSelectedTower()
	{
		for (int i = 0; i < outlines.Length; ++i)
		{
			if (outlines[i].activeSelf)
			{
				return towers[i].transform;
			}
		}
		return null;
	}

	private int GetPlanetIndex(Sprite sprite)
	{
		for (int i = 0; i < planets.Length; ++i)
		{
			if (planets[i] == sprite)
			{
				return i;
			}
		}
		return -1;
	}

	private int GetCrownIndex(Sprite sprite)
	{
		for (int i = 0; i < crowns.Length; ++i)
		{
			if (crowns[i] == sprite)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Finds a slot on the tower by crown and planet sprite together. The last child of the tower
	/// is never searched.
	/// </summary>
	private Transform GetSpirit(int towerIndex, int crownIndex, int planetIndex)
	{
		for (int i = 0; i < towers[towerIndex].transform.childCount - 1; ++i)
		{
			Sprite currentCrownSprite = towers[towerIndex].transform.GetChild(i).GetComponent<Image>().sprite;
			Sprite currentPlanetSprite = towers[towerIndex].transform.GetChild(i).GetChild(0).GetComponent<Image>().sprite;
			if (currentCrownSprite == crowns[crownIndex] && currentPlanetSprite == planets[planetIndex])
			{
				return towers[towerIndex].transform.GetChild(i);
			}
		}
		return null;
	}

	private int GetTowerIndex(GameObject tower)
	{
		for (int i = 0; i < towers.Length; ++i)
		{
			if (towers[i] == tower)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Counts active slots, skipping the last child. Slots are assumed to be filled from child 0
	/// upward.
	/// </summary>
	private int GetNumSpiritsInTower(Transform tower)
	{
		int numSpirits = 0;
		for (int i = 0; i < tower.childCount - 1; ++i)
		{
			if (tower.GetChild(i).gameObject.activeSelf)
			{
				numSpirits++;
			}
		}
		return numSpirits;
	}

	/// <summary>
	/// True when an active slot on this tower already shows the current crown.
	/// </summary>
	private bool IsTowerAlreadyOccupied(Transform tower)
	{
		return GetSpirit(GetTowerIndex(tower.gameObject), currentCrownIndex, false) != null;
	}


	public void PlaceSpirit(Transform selectedTower)
	{
		StartCoroutine(PlaceSpiritCoroutine(selectedTower));
	}

	/// <summary>
	/// Called when a drag ends without a placement.
	/// </summary>
	public void ResetSpirit() // OnDragEnd
	{
		StartCoroutine(ResetSpiritCoroutine());
	}

	/// <summary>
	/// An occupied tower gives back its last active slot, which holds the current crown's spirit.
	/// Otherwise the first inactive slot is used. For example, under crown 1 a tower with only its
	/// king active yields child 1.
	/// </summary>
	private Transform GetSpiritPlaced(Transform selectedTower)
	{
		int spiritPlacedIndex = -1;
		if (IsTowerAlreadyOccupied(selectedTower))
		{
			spiritPlacedIndex = GetNumSpiritsInTower(selectedTower) - 1;
		}
		else
		{
			spiritPlacedIndex = GetNumSpiritsInTower(selectedTower);
		}
		return selectedTower.GetChild(spiritPlacedIndex);
	}

	/// <summary>
	/// The draggable is hidden at once so it does not show while the placed slot fades in.
	/// </summary>
	private IEnumerator PlaceSpiritCoroutine(Transform selectedTower)
	{
		// Register spirit and place it on right position
		spiritToPlace.gameObject.SetActive(false);


		UnselectAllTowers();
		FindObjectOfType<GameScreen>().towersHighlight.SetActive(false);

		Transform spiritPlaced = GetSpiritPlaced(selectedTower);

		FadeInfo fadeInfo = new FadeInfo(fadeIn:true, duration:0.5f);

		// A count of six means this is the first placement since a reset, so the reset button
		// joins the fade-in.
		if (spiritsToPlace.Count == 6)
		{
			fadeInfo.fadingObjects.Add(resetButton);
		}
		spiritsToPlace.Remove(currentPlanetIndex);
		// Swap case: the slot takes the dragged planet, and its previous planet goes back to the
		// front of the queue and becomes the next one to drag. The occupancy check gives the same
		// answer as in GetSpiritPlaced because no sprite has changed yet.
		if (IsTowerAlreadyOccupied(selectedTower))
		{
			int previousplanetIndex = GetPlanetIndex(spiritPlaced.GetChild(0).GetComponent<Image>().sprite);
			spiritPlaced.GetChild(0).GetComponent<Image>().sprite = planets[currentPlanetIndex];
			spiritsToPlace.Insert(0, previousplanetIndex);
			currentPlanetIndex = previousplanetIndex;

			fadeInfo.fadeIn = true;
			fadeInfo.duration = 0.25f;
			fadeInfo.fadingObjects.Clear();
			fadeInfo.fadingObjects.Add(spiritPlaced.gameObject);
			fadeInfo.fadingObjects.Add(spiritPlaced.GetChild(0).gameObject);
			yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
		}
		else
		{
			// New slot: it gets the crown sprite and the dragged planet, and the queue head
			// becomes the next planet. The reset button, if added above, fades in with it.
			spiritPlaced.GetComponent<Image>().sprite = crowns[currentCrownIndex];
			spiritPlaced.GetComponent<Image>().SetNativeSize();
			spiritPlaced.GetChild(0).GetComponent<Image>().sprite = planets[currentPlanetIndex];
			spiritPlaced.GetChild(0).localPosition = Vector3.up * offsets[currentCrownIndex];
			
			if (spiritsToPlace.Count > 0)
			{
				currentPlanetIndex = spiritsToPlace[0];
			}

			fadeInfo.fadeIn = true;
			fadeInfo.duration = 0.25f;
			fadeInfo.fadingObjects.Add(spiritPlaced.gameObject);
			fadeInfo.fadingObjects.Add(spiritPlaced.GetChild(0).gameObject);
			yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
		}

		// After the slot fade, either the next planet appears on the draggable or, once the queue
		// is empty, the OK button appears.
		fadeInfo.fadingObjects.Clear();

		// Place next planet for next spirit
		if (spiritsToPlace.Count > 0)
		{
			GameObject newSpiritToPlace = spiritToPlace.transform.GetChild(0).gameObject;
			newSpiritToPlace.GetComponent<Image>().sprite = planets[currentPlanetIndex];
			newSpiritToPlace.GetComponent<Icon>().icon = planets[currentPlanetIndex];
			newSpiritToPlace.GetComponent<Icon>().selectedIcon = selectedPlanets[currentPlanetIndex];

			fadeInfo.fadingObjects.Add(spiritToPlace);
			fadeInfo.fadingObjects.Add(spiritToPlace.transform.GetChild(0).gameObject);
		}
		else
		{
			fadeInfo.fadingObjects.Add(okButton);
		}
		// fadeIn is still true from the branch above; only the duration changes.
		fadeInfo.duration = 0.5f;
		yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

		// Gamepad
		if (ControllerManager.IsGamepadEnabled())
		{
			GamepadGetFocus();
		}
	}

	/// <summary>
	/// Puts the draggable back by fading it in. Placement data and the queue are not changed.
	/// </summary>
	private IEnumerator ResetSpiritCoroutine()
	{
		// Re-register spirit and put it again on its initial position
		FindObjectOfType<GameScreen>().towersHighlight.SetActive(false);
		FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.ICON_RELEASE);

		FadeInfo fadeInfo = new FadeInfo(fadeIn:true, duration:0.5f);
		fadeInfo.fadingObjects.Add(spiritToPlace);
		fadeInfo.fadingObjects.Add(spiritToPlace.transform.GetChild(0).gameObject);
		fadeInfo.duration = 0.5f;
		yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

		// Gamepad
		if (ControllerManager.IsGamepadEnabled())
		{
			GamepadGetFocus();
		}
	}

	private void UnselectAllTowers()
	{
		for (int i = 0; i < outlines.Length; ++i)
		{
			if (outlines[i].activeSelf)
			{
				outlines[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Fades in the OK button over 0.25 s.
	/// </summary>
	private IEnumerator Show()
	{
		FadeInfo fadeInfo = new FadeInfo(fadeIn:true, duration:0.5f);
		fadeInfo.duration = 0.25f;
		fadeInfo.fadingObjects.Add(okButton);
		yield return FindObjectOfType<FadeManager>().Fade(fadeInfo);
	}

	// Right side logic

	private void OkSelected()
	{
		// addNull keeps one entry per tower in tower order, so index i lines up with the answer
		// arrays. A tower with no slot for this crown counts as planet -1.
		List<Transform> spirits = GetSpirits(currentCrownIndex, true);
		bool wrong = false;

		for (int i = 0; i < spirits.Count; ++i)
		{
			int currentPlanetIndex;
			if (spirits[i] == null)
				currentPlanetIndex = -1;
			else
				currentPlanetIndex = GetPlanetIndex(spirits[i].GetChild(0).GetComponent<Image>().sprite);

			switch (currentCrownIndex)
			{
				case 0:
				if (kings[i] != currentPlanetIndex)
				{
					wrong = true;
				}
				break;

				case 1:
				if (marquis[i] != currentPlanetIndex)
				{
					wrong = true;
				}
				break;

				case 2:
				if (princes[i] != currentPlanetIndex)
				{
					wrong = true;
				}
				break;

				case 3:
				if (dukes[i] != currentPlanetIndex)
				{
					wrong = true;
				}
				break;
			}
			// Stops at the first wrong tower: one error is recorded and the shake resets the
			// attempt.
			if (wrong)
			{
				FindObjectOfType<ScoreManager>().AddError();
				StartCoroutine(Shake());
				return;
			}
		}
		// Success
		if (currentCrownIndex % 2 == 0)
		{
			StartCoroutine(Shrink());
		}
		else
		{
			UnlockParagraph();
		}
	}

	/// <summary>
	/// Crown 1 unlocks the first paragraph and moves straight to crown 2. Crown 3 unlocks the
	/// second paragraph and keeps the index.
	/// </summary>
	private void UnlockParagraph()
	{
		FindObjectOfType<GameScreen>().UnlockEvocationTowerParagraph(currentCrownIndex == 1 ? maraxParagraphToUnlock : buerParagraphToUnlock);
        // Marax is unlocking the super tower, but we can continue with the right side
        // puzzles
        if (currentCrownIndex == 1)
        {
            currentCrownIndex += 1;
        }
	}

	/// <summary>
	/// Without addNull, towers that lack an active slot of this crown are left out, so indices no
	/// longer match towers.
	/// </summary>
	private List<Transform> GetSpirits(int crownIndex, bool addNull = false)
	{
		List<Transform> spirits = new List<Transform>();
		for (int i = 0; i < towers.Length; ++i)
		{
			Transform spirit = GetSpirit(i, crownIndex, false);
			if (spirit == null && addNull)
			{
				spirits.Add(spirit);
			}
			if (spirit != null)
			{
				spirits.Add(spirit);
			}
		}
		return spirits;
	}

	/// <summary>
	/// Returns the first slot whose sprite is this crown. With ignoreActive false, only active
	/// slots count. The last child is never searched.
	/// </summary>
	private Transform GetSpirit(int towerIndex, int crownIndex, bool ignoreActive=false)
	{
		Transform tower = towers[towerIndex].transform;
		for (int i = 0; i < tower.childCount - 1; ++i)
		{
			GameObject spirit = tower.GetChild(i).gameObject;
			if (ignoreActive || spirit.activeSelf)
			{
				if (spirit.GetComponent<Image>().sprite == crowns[crownIndex])
				{
					return tower.GetChild(i);
				}
			}
		}
		return null;
	}

	// Shake

	float[] shakeCenterX = new float[6];
		
	/// <summary>
	/// shakeCenterX has six entries, one per spirit. Every spirit moves left and right around its
	/// saved centre by shakeSpeed * deltaTime each frame, clamped to the current magnitude. Turns
	/// are judged on spirit 0 only. Each completed right swing halves the magnitude, 10 then 5, and
	/// the second one ends the shake.
	/// </summary>
	private IEnumerator Shake()
	{
		FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MISTAKE);
		List<Transform> spirits = GetSpirits(currentCrownIndex, false);
		for (int i = 0; i < spirits.Count; ++i)
		{
			shakeCenterX[i] = spirits[i].position.x;
		}
		shakeDirection = -1.0f;
		shakeCurrentMagnitude = shakeMagnitude;
        numShakes = 0;
		// Input is switched off for the animation.
		FindObjectOfType<InputManager>().DisableAll();
		while (true)
		{
			for (int i = 0; i < spirits.Count; ++i)
			{
				float newX = spirits[i].position.x + shakeDirection * shakeSpeed * Time.deltaTime;
				newX = Mathf.Clamp(newX, shakeCenterX[i] - shakeCurrentMagnitude, shakeCenterX[i] + shakeCurrentMagnitude);
				spirits[i].position = new Vector3(newX, spirits[i].position.y, spirits[i].position.z);
			}
			if (shakeDirection == -1.0f && spirits[0].position.x <= shakeCenterX[0] - shakeCurrentMagnitude)
			{
				shakeDirection = 1.0f;
			}
			else if (shakeDirection == 1.0f && spirits[0].position.x >= shakeCenterX[0] + shakeCurrentMagnitude)
			{
				numShakes++;
				shakeDirection = -1.0f;
				shakeCurrentMagnitude *= 0.5f;
			}

			if (numShakes == maxShakes)
			{
				shakeCurrentMagnitude = shakeMagnitude;

				// After a short pause the wrong spirits and the OK button fade out, and the
				// spirits go back to their saved x.
				yield return new WaitForSeconds(0.25f);
				FadeInfo fadeInfo = new FadeInfo(fadeIn:true, duration:0.5f);
				fadeInfo.fadeIn = false;
        		fadeInfo.duration = 0.25f; 
				for  (int i = 0; i < spirits.Count; ++i)
				{
					fadeInfo.fadingObjects.Add(spirits[i].gameObject);
					fadeInfo.fadingObjects.Add(spirits[i].GetChild(0).gameObject);
				}
				fadeInfo.fadingObjects.Add(okButton);
				yield return FindObjectOfType<FadeManager>().Fade(fadeInfo);


				for (int i = 0; i < spirits.Count; ++i)
				{
					spirits[i].position = new Vector3(shakeCenterX[i], spirits[i].position.y, spirits[i].position.z);
				}

				// Reset current spirits to place
				currentPlanetIndex = 0;
				// Refills the queue with one index per spirit, starting again from planet 0. Add
				// is used without Clear, which assumes the queue was emptied by placing
				// everything.
				for (int i = 0; i < spirits.Count; ++i)
				{
					spiritsToPlace.Add(i);
				}
				GameObject newSpiritToPlace = spiritToPlace.transform.GetChild(0).gameObject;
				newSpiritToPlace.GetComponent<Image>().sprite = planets[currentPlanetIndex];
				newSpiritToPlace.GetComponent<Icon>().icon = planets[currentPlanetIndex];
				newSpiritToPlace.GetComponent<Icon>().selectedIcon = selectedPlanets[currentPlanetIndex];
				fadeInfo.fadeIn = true;
				fadeInfo.duration = 0.25f;
				fadeInfo.fadingObjects.Clear();
				fadeInfo.fadingObjects.Add(spiritToPlace);
				fadeInfo.fadingObjects.Add(spiritToPlace.transform.GetChild(0).gameObject);
				yield return FindObjectOfType<FadeManager>().Fade(fadeInfo);
				// Gamepad
				if (ControllerManager.IsGamepadEnabled())
				{
					GamepadGetFocus();
				}
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Moves the solved crown's spirits over 0.25 s to their final place in the next crown's
	/// layout. From crown 0 they shrink by 0.05, for example 0.25 to 0.20, and rise 27 to match the
	/// marquis layout. From crown 2 they slide 27 left to match the dukes layout, at unchanged
	/// scale.
	/// </summary>
	private IEnumerator Shrink()
	{
		FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
		duration = 0.25f;
		time = 0.0f;
		List<Transform> spirits = GetSpirits(currentCrownIndex, false);
		float startScale = spirits[0].localScale.x;
		float endScale = spirits[0].localScale.x;
		if (currentCrownIndex == 0)
		{
			endScale = startScale - 0.05f;
		}
		
		// Reads six spirits directly, so every tower in use must hold one.
		Vector3[] startPositions = new Vector3[6];
		Vector3[] endPositions = new Vector3[6];
		for (int i = 0; i < 6; ++i)
		{
			startPositions[i] = spirits[i].position;
			if (currentCrownIndex == 0)
			{
				endPositions[i] = spirits[i].position + Vector3.up * 27.0f;
			}
			else
			{
				endPositions[i] = spirits[i].position + Vector3.left * 27.0f;
			}
		}
		FindObjectOfType<InputManager>().DisableAll();
		while (true)
		{
			for (int i = 0; i < spirits.Count; ++i)
			{
				if (currentCrownIndex == 0)
				{
					spirits[i].localScale = Vector3.Lerp(startScale * Vector3.one, endScale * Vector3.one, time / duration);
				}
				spirits[i].position = Vector3.Lerp(startPositions[i], endPositions[i], time / duration);
			}
			time += Time.deltaTime;
			// The last frame snaps to the end values, since time / duration can overshoot 1.
			if (time >= duration)
			{
				for (int i = 0; i < spirits.Count; ++i)
				{
					if (currentCrownIndex == 0)
					{
						spirits[i].localScale = endScale * Vector3.one;
					}
					spirits[i].position = endPositions[i];
				}

				// Reset current crown and spirit to put
				currentCrownIndex++;
				// Starts the next crown from planet 0, positions its empty slots, and dresses the
				// draggable with the new crown sprite and planet offset.
				currentPlanetIndex = 0;
				for (int i = 0; i < spirits.Count; ++i)
				{
					spiritsToPlace.Add(i);
				}

				Init(currentCrownIndex);

				spiritToPlace.GetComponent<Image>().sprite = crowns[currentCrownIndex];
				spiritToPlace.GetComponent<Image>().SetNativeSize();

				GameObject newSpiritToPlace = spiritToPlace.transform.GetChild(0).gameObject;
				newSpiritToPlace.transform.localPosition = new Vector3(0.0f, offsets[currentCrownIndex], 0.0f);
				newSpiritToPlace.GetComponent<Image>().sprite = planets[currentPlanetIndex];
				newSpiritToPlace.GetComponent<Icon>().icon = planets[currentPlanetIndex];
				newSpiritToPlace.GetComponent<Icon>().selectedIcon = selectedPlanets[currentPlanetIndex];

				// The reset and OK buttons fade out over 0.5 s before the new draggable fades in.
				FadeInfo fadeInfo = new FadeInfo(fadeIn:true, duration:0.5f);
				fadeInfo.fadeIn = false;
				fadeInfo.fadingObjects.Add(resetButton);
				fadeInfo.fadingObjects.Add(okButton);
				yield return FindObjectOfType<FadeManager>().Fade(fadeInfo);

				fadeInfo.fadingObjects.Clear();
				fadeInfo.fadeIn = true;
        		fadeInfo.duration = 0.25f;
				fadeInfo.fadingObjects.Add(spiritToPlace);
				fadeInfo.fadingObjects.Add(spiritToPlace.transform.GetChild(0).gameObject);
				yield return FindObjectOfType<FadeManager>().Fade(fadeInfo);
				if (ControllerManager.IsGamepadEnabled())
				{
					GamepadGetFocus();
				}
				yield break;
			}
			yield return null;
		}
	}

	// Gamepad

	private IEnumerator UpdatePointer(bool animate)
	{
		// The pointer sits 10 right and 10 below the item. When animated, Select is sent only
		// after the pointer arrives. Items without an Icon are placed spirits, so their tooltip is
		// shown.
		Vector2 pointerPosition = selectedUiItem.transform.position + new Vector3(10.0f, -10.0f, 0.0f);
		if (animate)
		{
			yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(pointerPosition));
			
			selectedUiItem.SendMessage("Select", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			FindObjectOfType<ControllerManager>().MovePointer(pointerPosition);
		}
		if (selectedUiItem.GetComponent<Icon>() == null)
			ShowTooltip(selectedUiItem.transform.GetChild(0).gameObject);
	}

	void GamepadRestore()
	{
		GamepadGetFocus();
	}

	/// <summary>
	/// Makes this manager the gamepad target. Focus goes to the given item, else the OK button if
	/// visible, else the draggable planet. Otherwise the previous selectedUiItem is kept.
	/// </summary>
	public void GamepadGetFocus(GameObject itemWithFocus=null, bool animate=false)
	{
		ControllerManager.currentTarget = gameObject;
		FindObjectOfType<ControllerManager>().SetPointerVisible(true);
		if (itemWithFocus != null)
		{
			selectedUiItem = itemWithFocus;
		}
		else if (okButton.activeSelf)
		{
			selectedUiItem = okButton;
		}
		else if (spiritToPlace.activeSelf)
		{
			selectedUiItem = spiritToPlace.transform.GetChild(0).gameObject;
		}
		if (animate)
		{
			StartCoroutine(UpdatePointer(animate:true));
		}
		else
		{
			selectedUiItem.SendMessage("Select");
			StartCoroutine(UpdatePointer(animate:false));
		}
	}

	void GamepadOk()
	{
		if (selectedUiItem != null)
		{
			// Only the OK and reset buttons are clicked from the gamepad; the pointer is hidden
			// first.
			if (selectedUiItem == okButton
				||
				selectedUiItem == resetButton)
			{
				FindObjectOfType<ControllerManager>().SetPointerVisible(false);
				selectedUiItem.SendMessage("Click", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void GamepadUse()
	{
		if (selectedUiItem != null)
		{
			// Picks up the selected item as a drag when it is draggable.
			if (selectedUiItem.GetComponent<DraggableSpirit>() != null)
			{
				FindObjectOfType<ControllerManager>().SetGrabPointer();
				selectedUiItem.GetComponent<DraggableSpirit>().Use();
			}
		}
	}

	void GamepadReleaseIcon()
	{
		// Releasing only ends a drag while the tower highlight is up.
		if (FindObjectOfType<GameScreen>().towersHighlight.activeSelf)
		{
			FindObjectOfType<ControllerManager>().SetHandPointer();
			FindObjectOfType<ControllerManager>().SetPointerVisible(false);
			selectedUiItem.GetComponent<DraggableSpirit>().DragEnd();
		}
	}

	void Update()
	{
		// The input check is told whether a drag is in progress.
		if (FindObjectOfType<InputManager>().IsInputDisabled(FindObjectOfType<GameScreen>().towersHighlight.activeSelf))
			return;

		// Gamepad
		if (ControllerManager.IsGamepadEnabled() && ControllerManager.currentTarget == gameObject)
		{
			// A released stick resets the repeat timer. A held stick is rate-limited by SkipFrame,
			// so focus moves in steps.
			Vector2 inputDir = Gamepad.current.leftStick.value;
			Vector2 inputDirNormalized = inputDir.normalized;
			if (inputDirNormalized == Vector2.zero)
			{
				ControllerManager.ResetTimer();
				return;
			}
			else
			{
                if (ControllerManager.SkipFrame())
                {
                    return;
                }
			}
			// Zoom
			if (FindObjectOfType<GameScreen>().towersHighlight.activeSelf)
			{
				// During a drag, the stick chooses the tower whose direction from the dragged item
				// best matches it, by the largest dot product. The icon's parent is then moved to
				// a point 100 units from this object toward that tower.
				float maxDot = float.NegativeInfinity;
				int selectedTower = -1;
				for (int i = 0; i < towers.Length; ++i)
				{
					outlines[i].SetActive(false);
					float newDot = Vector3.Dot(inputDirNormalized, (towers[i].transform.position - selectedUiItem.transform.position).normalized);
					if (newDot > maxDot)
					{
						selectedTower = i;
						maxDot = newDot;
					}
				}
				if (selectedTower != -1)
				{
					outlines[selectedTower].SetActive(true);
					StartCoroutine(FindObjectOfType<ControllerManager>().AnimateIcon(selectedUiItem.transform.parent.gameObject, transform.position + (towers[selectedTower].transform.position - transform.position).normalized * 100.0f));
				}
				return;
			}

			// Outside a drag, focus moves to the nearest candidate in the stick direction. The old
			// item loses its tooltip or its selection first.
			GameObject selectedUiItemCandidate = ControllerManager.GetNearestUiItem(inputDirNormalized, selectedUiItem, uiItems);
			if (selectedUiItemCandidate != null)
			{
				if (selectedUiItem.GetComponent<Icon>() == null)
					HideTooltip();
				else
					selectedUiItem.SendMessage("Unselect");
				selectedUiItem = selectedUiItemCandidate;
				
				StartCoroutine(UpdatePointer(animate:true));
			}
			else
			{
				// Limits
				if (ControllerManager.IsRightDirection(inputDirNormalized))
				{
					// Hide current item if null
					if (selectedUiItem.GetComponent<Icon>() == null)
						HideTooltip();
					else
						selectedUiItem.SendMessage("Unselect");
					FindObjectOfType<GameScreenPageRight>().GamepadGetFocus(inputDirNormalized, selectedUiItem);
				}
			}
		}
	}

	/// <summary>
	/// Page buttons drop the local selection and forward to the right-hand page.
	/// </summary>
	void GamepadPageButtonRight()
	{
		selectedUiItem.SendMessage("Unselect");
		FindObjectOfType<GameScreenPageRight>().GamepadPageButtonRight();
	}

	void GamepadPageButtonLeft()
	{
		selectedUiItem.SendMessage("Unselect");
		FindObjectOfType<GameScreenPageRight>().GamepadPageButtonLeft();
	}

	void OpenMenu()
	{
		// Does nothing while the options page is already shown.
		if (FindAnyObjectByType<GameScreen>().CurrentPage() == PageType.OPTIONS)
			return;

		if (selectedUiItem != null)
		{
			selectedUiItem.SendMessage("Unselect");
			FindObjectOfType<ControllerManager>().SetPointerVisible(false);
		}
		StartCoroutine(FindObjectOfType<GameScreen>().ShowOptions());
	}
}
