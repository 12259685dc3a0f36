/*
 * Runs the notes page: a list of collected note titles, any of which can be opened to show that
 * note's content and then closed to return to the list. A click on a title goes to HideTexts,
 * which fades the list out and then starts ShowDescription. The return button goes to ClickReturn,
 * which fades out whatever HideDescription gathers and then starts ShowTexts. The note's index
 * decides what content appears: plain description, inscription text, a special text from DB, the
 * planets table, a footnoted table or the map. When the map index is 4, alternate title and
 * divider arrays are used. Gamepad focus lives in selectedUiItem, and a pointer is moved to it; at
 * the edges of this page, focus is handed to the neighbouring pages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;

public class NoteTextsManager : MonoBehaviour {
    /// <summary>
    /// Title slots for ordinary maps. Slot i shows playerState.notes[i].
    /// </summary>
    public TextMeshProUGUI[] texts;
    /// <summary>
    /// Replaces texts whenever GetTexts sees map index 4.
    /// </summary>
    public TextMeshProUGUI[] labirinthTexts;
    public GameObject scrollView;
    public TextMeshProUGUI description;
    public TextMeshProUGUI specialText;
    public TextMeshProUGUI inscriptionText;
	public GameObject returnButton;
	public GameObject scrollBar;
	public GameObject handle;
    public GameObject planetsTable;
	public GameObject table;
	public GameObject map;
	public GameObject[] dividers;
	public GameObject[] labirinthDividers;
    /// <summary>
    /// The title last opened. ShowDescription matches it against the slots to find which note to
    /// show, and gamepad focus falls back to it.
    /// </summary>
    private GameObject currentNoteText;
    /// <summary>
    /// While this is set, UnselectNoteText leaves that title bold and large.
    /// </summary>
    private GameObject noteTextClicked;
	/// <summary>
	/// Current gamepad focus. It receives Select, Unselect and Click as messages.
	/// </summary>
	private GameObject selectedUiItem;
    /// <summary>
    /// Candidates searched by ControllerManager.GetNearestUiItem for stick navigation.
    /// </summary>
    public List<GameObject> uiItems;

    public bool IsShowingDescription() {
        // True while any content view is active. GamepadGetFocus uses this to choose between
        // content focus and list focus.
        return description.gameObject.activeSelf || specialText.gameObject.activeSelf || inscriptionText.gameObject.activeSelf || map.activeSelf || table.activeSelf;
    }
    
    public void Refresh(bool showingDescription = false) {
        PlayerState playerState = FindObjectOfType<PlayerState>();

        // Names go into the first notes.Count slots, so there must be at least as many slots as
        // notes, or indexing throws.
        for (int i = 0; i < playerState.notes.Count; i++) {
            GetTexts()[i].text = playerState.notes[i].name;
			GetTexts()[i].font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.MENU_ITEM);
        }

        // The remaining slots are hidden. For example, 3 notes and 8 slots fill slots 0 to 2 and
        // hide slots 3 to 7. Filled slots are not activated here; ShowTexts fades them in.
        for (int i = playerState.notes.Count; i < GetTexts().Length; i++) {
			GetTexts()[i].gameObject.SetActive(false);
        }

		// Passing true leaves an open description and its return button in place.
		if (!showingDescription) {
			description.gameObject.SetActive(false);
			returnButton.SetActive(false);
		}
    }

    public GameObject[] GetDividers() {
        // GetDividers and GetTexts test the same map index, so the dividers always come from the
        // same layout as the titles.
        if (FindObjectOfType<GameScreen>().CurrentMapIndex() == 4) {
            return labirinthDividers;
        }
        return dividers;
    }

    public TextMeshProUGUI[] GetTexts() {
        if (FindObjectOfType<GameScreen>().CurrentMapIndex() == 4) {
            return labirinthTexts;
        }
        return texts;
    }

    bool IsInscription(int noteIndex) {
        // Notes 12, 13 and 14 are shown in inscriptionText rather than description.
        return noteIndex == 12 || noteIndex == 13 || noteIndex == 14;
    }

    public IEnumerator ShowDescription() {
        // The slider is reset to 0 so that every note opens at the same scroll position.
        scrollView.GetComponentInChildren<Slider>().value = 0;
        PlayerState playerState = FindObjectOfType<PlayerState>();

        int noteIndex = -1;
        for (int i = 0; i < GetTexts().Length; i++) {
            if (currentNoteText.GetComponent<TextMeshProUGUI>() == GetTexts()[i]) {
                // The slot position maps to the note list, and the note's own index decides how it
                // is shown. If no slot matches, noteIndex stays -1 and none of the index-specific
                // views is added below.
                noteIndex = playerState.notes[i].index;
                if (IsInscription(noteIndex)) {
                    inscriptionText.text = "\n" + playerState.notes[i].text + "\n" + "\n";
                }
                else if (noteIndex != 10 && playerState.notes[i].text != "") {
                    description.text = "\n" + playerState.notes[i].text + "\n" + "\n";
                }
                else {
                    description.text = "";
                }
                if (IsInscription(noteIndex)) {
                    inscriptionText.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
                    // Chinese fonts are set to normal weight and all other fonts to bold.
                    inscriptionText.fontStyle = FindObjectOfType<LocalizableTextsManager>().IsChineseFont() ? FontStyles.Normal : FontStyles.Bold;
                    inscriptionText.lineSpacing = FindObjectOfType<LocalizableTextsManager>().GetLineSpacing();
                    break;
                }
				description.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
				description.fontStyle = FindObjectOfType<LocalizableTextsManager>().IsChineseFont() ? FontStyles.Normal : FontStyles.Bold;
				description.lineSpacing = FindObjectOfType<LocalizableTextsManager>().GetLineSpacing();
				break;
            }
        }

        // Whatever duration the constructor sets is replaced with 0.25 before the fade runs.
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        if (noteIndex == 1) {
            // Planet table 1
            fadeInfo.fadingObjects.Add(planetsTable);
            // Each direct child is listed alongside the table itself.
            for (int i = 0; i < planetsTable.transform.childCount; i++) {
               fadeInfo.fadingObjects.Add(planetsTable.transform.GetChild(i).gameObject);
            }
        }
        else if (noteIndex == 10) {
            // Note 10 takes its text from DB, not from the player's copy of the note, and uses the
            // menu font.
            specialText.text = FindObjectOfType<DB>().notes[10].text;
			specialText.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.MENU_ITEM);
			specialText.lineSpacing = FindObjectOfType<LocalizableTextsManager>().GetLineSpacing();
			fadeInfo.fadingObjects.Add(specialText.gameObject);
        }
        else if (IsInscription(noteIndex)) {
			fadeInfo.fadingObjects.Add(inscriptionText.gameObject);
        }
        else if (noteIndex == 15) {
            fadeInfo.fadingObjects.Add(table);
            Transform footNotes = null;
            // The footnote block is the child at index 1 for Simplified Chinese, 2 for Traditional
            // Chinese, 3 for Cyrillic and 0 otherwise. Only its TextMeshProUGUI grandchildren are
            // faded. HideDescription repeats this choice, so the two must change together.
            if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.SIMPLIFIED_CHINESE) {
                footNotes = table.transform.GetChild(1).transform;
            }
            else if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.TRADITIONAL_CHINESE) {
                footNotes = table.transform.GetChild(2).transform;
            }
            else if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.CYRILLIC) {
                footNotes = table.transform.GetChild(3).transform;
            }
            else {
                footNotes = table.transform.GetChild(0).transform;
            }
            foreach (Transform child in footNotes) {
                foreach (Transform grandchild in child) {
                    if (grandchild.GetComponent<TextMeshProUGUI>() != null) {
                        fadeInfo.fadingObjects.Add(grandchild.gameObject);
                    }
                }
            }
        }
        else if (noteIndex == 16) {
            // Map
            fadeInfo.fadingObjects.Add(map);
        }

        yield return new WaitForFixedUpdate();
        scrollView.SetActive(true);

        // The return button fades in for every note. Description, scrollbar and handle are added
        // only when there is text to scroll. For example, note 16 with empty text fades in just
        // the map and the return button.
        fadeInfo.fadingObjects.Add(returnButton.gameObject);
        if (!IsInscription(noteIndex) && description.text != "") {
			fadeInfo.fadingObjects.Add(description.gameObject);
        }
        if (description.text != "" || IsInscription(noteIndex)) {
			fadeInfo.fadingObjects.Add(scrollBar);
			fadeInfo.fadingObjects.Add(handle);
        }

        fadeInfo.duration = 0.25f;
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        // Focus is set only after the fade has finished. With the content showing, this lands on
        // the handle if it is active, and otherwise on the return button.
        if (ControllerManager.IsGamepadEnabled()) {
            GamepadGetFocus(null);
        }
    }

	public IEnumerator ShowTexts(bool showAll = true) {
		// The clicked reference is cleared before restyling, because UnselectNoteText skips
		// whichever title is still stored in noteTextClicked.
		if (noteTextClicked != null) {
			GameObject localRef = noteTextClicked;
			noteTextClicked = null;
            UnselectNoteText(localRef);
		}
        for (int i = 0; i < GetTexts().Length; i++) {
            UnselectNoteText(GetTexts()[i].gameObject);
        }
        // The content's scroll view is turned off before the titles fade back in.
        scrollView.SetActive(false);
		PlayerState playerState = FindObjectOfType<PlayerState>();
		FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
		for (int i = 0; i < playerState.notes.Count; i++) {
			// With showAll false the last note's title is left out. For example, 5 notes fade in
			// only slots 0 to 3.
			if (!showAll && i == playerState.notes.Count - 1) {
				break;
			}
			fadeInfo.fadingObjects.Add(GetTexts()[i].gameObject);
		}
		fadeInfo.fadingObjects.AddRange(GetDividers());
		fadeInfo.duration = 0.25f;
		yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        // Gamepad focus is set only when the full list is shown.
        if (ControllerManager.IsGamepadEnabled() && showAll) {
            GamepadGetFocus(null);
        }
	}

    public void SelectNoteText(GameObject noteText) {
		// The hover sound plays only on the change to bold, so a title that is already selected
		// stays silent.
		if (noteText.GetComponent<TextMeshProUGUI>().fontStyle != FontStyles.Bold) {
			FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER);
		}
        noteText.GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
        noteText.GetComponent<TextMeshProUGUI>().fontSize = 32;
    }

    public void UnselectNoteText(GameObject noteText) {
        // An open title keeps its bold size-32 style until noteTextClicked is cleared.
        if (noteTextClicked != noteText) {
            noteText.GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Normal;
            noteText.GetComponent<TextMeshProUGUI>().fontSize = 30;
        }
    }

    public void ClickNoteText(GameObject noteText) {
 		FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);
       // Both fields are set before HideTexts runs, because the ShowDescription call that it
       // chains reads currentNoteText.
       noteTextClicked = noteText;
       currentNoteText = noteText;

       StartCoroutine(HideTexts());
    }

    public IEnumerator ClickReturn() {
		FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_CLOSE);
		// False marks this as a fade-out of the views that HideDescription gathers. The list
		// fade-in starts afterwards and is not awaited.
		FadeInfo fadeInfo = new FadeInfo(false, 0.5f, true);
        HideDescription(fadeInfo);

        fadeInfo.duration = 0.25f;
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        StartCoroutine(ShowTexts());
    }
    
    IEnumerator HideTexts() {
        FadeInfo fadeInfo = new FadeInfo(false, 0.5f, true);

        // Scrollbar and handle are each faded only if active, and title slots only if they hold
        // text.
        if (scrollBar.activeSelf) {
            fadeInfo.fadingObjects.Add(scrollBar);
        }
        if (handle.activeSelf) {
            fadeInfo.fadingObjects.Add(handle);
        }

        for (int i = 0; i < GetTexts().Length; i++) {
            if (GetTexts()[i].text != "") {
                fadeInfo.fadingObjects.Add(GetTexts()[i].gameObject);
            }
        }

        fadeInfo.fadingObjects.AddRange(GetDividers());

        fadeInfo.duration = 0.25f;
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        // The clicked title is restyled directly, because UnselectNoteText would skip it while it
        // is still noteTextClicked.
        currentNoteText.GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Normal;
        currentNoteText.GetComponent<TextMeshProUGUI>().fontSize = 30;

        StartCoroutine(ShowDescription());
    }

    /// <summary>
    /// Adds only the views that are active to the caller's FadeInfo and does not start a fade
    /// itself. The return button is always added, and the handle is added whenever the scrollbar is
    /// active.
    /// </summary>
    public void HideDescription(FadeInfo fadeInfo) {
		fadeInfo.fadingObjects.Add(returnButton);

        if (description.gameObject.activeSelf) {
            fadeInfo.fadingObjects.Add(description.gameObject);
        }
        if (scrollBar.activeSelf) {
            fadeInfo.fadingObjects.Add(scrollBar);
            fadeInfo.fadingObjects.Add(handle);
        }
        if (planetsTable.activeSelf) {
            fadeInfo.fadingObjects.Add(planetsTable);
            for (int i = 0; i < planetsTable.transform.childCount; i++) {
               fadeInfo.fadingObjects.Add(planetsTable.transform.GetChild(i).gameObject);
            }
        }
        if (specialText.gameObject.activeSelf) {
			fadeInfo.fadingObjects.Add(specialText.gameObject);
        }
        if (inscriptionText.gameObject.activeSelf) {
			fadeInfo.fadingObjects.Add(inscriptionText.gameObject);
        }
		if (table.activeSelf) {
			fadeInfo.fadingObjects.Add(table);
            Transform footNotes = null;
            if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.SIMPLIFIED_CHINESE) {
                footNotes = table.transform.GetChild(1).transform;
            }
            else if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.TRADITIONAL_CHINESE) {
                footNotes = table.transform.GetChild(2).transform;
            }
            else if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.CYRILLIC) {
                footNotes = table.transform.GetChild(3).transform;
            }
            else {
                footNotes = table.transform.GetChild(0).transform;
            }
            foreach (Transform child in footNotes) {
                foreach (Transform grandchild in child) {
                    if (grandchild.GetComponent<TextMeshProUGUI>() != null) {
                        fadeInfo.fadingObjects.Add(grandchild.gameObject);
                    }
                }
            }
		}
        if (map.activeSelf) {
			fadeInfo.fadingObjects.Add(map);
		}
    }

    public void Reset() {
        // Clearing the clicked title lets UnselectNoteText restyle it again.
        noteTextClicked = null;
    }

	public IEnumerator UpdatePointer(bool animate) {
		// Pointer positions depend on the item type: one rect height below a TextItem, 20 units
		// below a Handle, and (-20, -40) from the return button. Any other item gets the zero
		// vector. For example, a title at (100, 500) with height 30 gives (100, 470).
		Vector2 pointers = Vector2.zero;
		if (selectedUiItem.GetComponent<TextItem>() != null) {
			pointers = selectedUiItem.transform.position - (Vector3.up * selectedUiItem.GetComponent<RectTransform>().rect.height);
		}
		else if (selectedUiItem.GetComponent<Handle>() != null) {
			pointers = selectedUiItem.GetComponent<Handle>().transform.position + new Vector3(0, -20, 0);
		}
        else if (selectedUiItem == returnButton) {
			pointers = selectedUiItem.transform.position + new Vector3(-20, -40, 0);
        }
		// When animated, Select is sent only after the pointer has reached the item.
		if (animate) {
			yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(pointers));
			selectedUiItem.SendMessage("Select");
		}
		else {
			FindObjectOfType<ControllerManager>().MovePointer(pointers);
		}
	}

	public void GamepadGetFocus(GameObject itemWithFocus = null, bool animate = false) {
		// Claiming currentTarget makes Update process stick input for this page.
		ControllerManager.currentTarget = gameObject;
		FindObjectOfType<ControllerManager>().SetPointerVisible(true);

        // An explicit item wins. Otherwise the content view gets the handle if it is active, else
        // the return button. The list gets the last opened title, or the first slot.
        if (itemWithFocus != null) {
			selectedUiItem = itemWithFocus;
        }
        else if (IsShowingDescription()) {
            if (handle.gameObject.activeSelf) {
				selectedUiItem = handle;
            }
            else {
				selectedUiItem = returnButton;
            }
        }
        else {
            if (currentNoteText == null) {
				selectedUiItem = GetTexts()[0].gameObject;
            }
            else {
				selectedUiItem = currentNoteText;
            }
        }
		
		if (animate) {
			StartCoroutine(UpdatePointer(true));
		}
		else {
			selectedUiItem.SendMessage("Select");
			StartCoroutine(UpdatePointer(false));
		}
	}

	/// <summary>
	/// Entry point when another page hands over focus in a direction. If no item lies that way,
	/// focus falls back to the default choice.
	/// </summary>
	public void GamepadGetFocus(Vector2 direction, GameObject fromUiItem) {
		ControllerManager.currentTarget = gameObject;
	    GameObject item = ControllerManager.GetNearestUiItem(direction, fromUiItem, uiItems);
	    if (item != null) {
	        if (selectedUiItem != null) {
	            selectedUiItem.SendMessage("Unselect");
	        }
	        selectedUiItem = item;
	        selectedUiItem.SendMessage("Select");
			StartCoroutine(UpdatePointer(true));
	    }
	    else {
	        GamepadGetFocus();
	    }
	}

	void GamepadOk() {
	    // The handle is moved with the right stick, not clicked, so Ok does nothing while it has
	    // focus.
	    if (selectedUiItem != handle) {
			selectedUiItem.SendMessage("Click");
			FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
	}

	void GamepadCancel() {
        // Cancel acts only while the return button is active, meaning the content is showing.
        if (returnButton.activeSelf) {
			selectedUiItem.SendMessage("Unselect");
            returnButton.SendMessage("Click");
			FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
	}

	void Update() {
		// Input is processed only when it is enabled, a gamepad is in use and this page owns
		// currentTarget.
		if (!FindObjectOfType<InputManager>().IsInputDisabled(false) && ControllerManager.IsGamepadEnabled() && ControllerManager.currentTarget == gameObject) {
            if (selectedUiItem != null && selectedUiItem == handle && handle.activeSelf && Gamepad.current.rightStick.value != Vector2.zero) {
				// The slider sits on the handle's grandparent. It moves by -y times deltaTime, so
				// pushing the stick fully up for 0.5 s lowers the value by 0.5.
				selectedUiItem.transform.parent.parent.GetComponent<Slider>().value += -Gamepad.current.rightStick.value.y * Time.deltaTime;
				StartCoroutine(UpdatePointer(false));
			}
            else {
				Vector2 direction = Gamepad.current.leftStick.value.normalized;

				if (direction != Vector2.zero) {
					// SkipFrame throttles repeated moves while the stick is held. Releasing the
					// stick resets that timer.
					if (ControllerManager.SkipFrame()) {
						return;
					}
				}
				else {
					ControllerManager.ResetTimer();
					return;
				}

				GameObject item = ControllerManager.GetNearestUiItem(direction, selectedUiItem, uiItems);
				if (item != null) {
			        selectedUiItem.SendMessage("Unselect");
			        selectedUiItem = item;
					// Select is not sent here; UpdatePointer sends it once the pointer animation
					// ends.
					StartCoroutine(UpdatePointer(true));
				}
				else if (ControllerManager.IsUpDirection(direction) || ControllerManager.IsDownDirection(direction)) {
					selectedUiItem.SendMessage("Unselect");
					FindObjectOfType<GameScreenPageRight>().GamepadGetFocus(direction, selectedUiItem);
				}
				else if (ControllerManager.IsLeftDirection(direction) && FindObjectOfType<GameScreenPageLeft>().GamepadNeedFocus()) {
					selectedUiItem.SendMessage("Unselect");
					FindObjectOfType<GameScreenPageLeft>().GamepadGetFocus(direction, selectedUiItem);
				}
			}
        }
	}

	public void GamepadSwitchPageRight() {
        // The item is unselected only if the page selector on that side is active. The page switch
        // is passed to the left page either way.
        if (selectedUiItem != null && FindObjectOfType<GameScreenPageLeft>().pageSelectorRight.activeSelf) {
	        selectedUiItem.SendMessage("Unselect");
        }
        FindObjectOfType<GameScreenPageLeft>().GamepadSwitchPageRight();
	}

	public void GamepadSwitchPageLeft() {
        if (selectedUiItem != null && FindObjectOfType<GameScreenPageLeft>().pageSelectorLeft.activeSelf) {
	        selectedUiItem.SendMessage("Unselect");
        }
        FindObjectOfType<GameScreenPageLeft>().GamepadSwitchPageLeft();
	}

	void GamepadPageButtonRight() {
	    selectedUiItem.SendMessage("Unselect");
	    FindObjectOfType<GameScreenPageRight>().GamepadPageButtonRight();
	}

	void GamepadPageButtonLeft() {
	    selectedUiItem.SendMessage("Unselect");
	    FindObjectOfType<GameScreenPageRight>().GamepadPageButtonLeft();
	}

	void OpenMenu() {
		// Focus is dropped and the pointer hidden before the options screen opens.
		if (selectedUiItem != null) {
			selectedUiItem.SendMessage("Unselect");
			FindObjectOfType<ControllerManager>().SetPointerVisible(false);
		}
	    StartCoroutine(FindObjectOfType<GameScreen>().ShowOptions());
	}
}
