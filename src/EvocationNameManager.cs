/*
 * Runs a name-entry puzzle. On-screen keys append glyphs from the active language's key set to
 * spiritName, and the cancel key removes the last one. OK compares the text with the name cached
 * in Init: a match unlocks paragraphToUnlock, and a mismatch counts an error and plays a shrinking
 * horizontal shake with input disabled. Mouse and gamepad use the same entry points. The gamepad
 * path tracks selectedUiItem, moves a pointer over uiItems and hands focus to the right page when
 * the stick points past the edge.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using System.Collections;
using System;
using TMPro;
using System.Collections.Generic;

public class EvocationNameManager : MonoBehaviour {

	/// <summary>
	/// Shake tuning: the first swing reaches 10 units either side of the start at 500 units per
	/// second, and the animation stops after two full left-right swings.
	/// </summary>
	private float shakeMagnitude = 10.0f;
	private float shakeSpeed = 500.0f;
	private int maxShakes = 2;

	public GameObject okButton;
	public GameObject cancelButton;
	public GameObject outline;
    public TextMeshProUGUI spiritName;
	public GameObject latin;
	public GameObject simplifiedChinese;
	public GameObject traditionalChinese;
	public GameObject cyrillic;
    /// <summary>
    /// Expected answer, read from the sixth entry of DB.spirits in Init; OkSelected compares it
    /// with exact, case-sensitive string equality.
    /// </summary>
    private string zeparName;
	public int paragraphToUnlock;

	private float time = 0;
	private float duration;
	private float shakeDirection;
	private float shakeCenterX;
	private float shakeCurrentMagnitude;
	private int numShakes;
	/// <summary>
	/// Navigable items in gamepad order; a key's position in this list is also the index of its
	/// glyph in each language container, so the orders must match.
	/// </summary>
	public List<GameObject> uiItems;
	private GameObject selectedUiItem;

	public void Init() {
        zeparName = FindObjectOfType<DB>().spirits[5].name;
        spiritName.gameObject.SetActive(true);
        spiritName.text = "";
        spiritName.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
		okButton.SetActive(false);
		cancelButton.SetActive(false);
		outline.SetActive(false);
	}
	
	/// <summary>
	/// Deactivates the panel before Init, so the cleared name and hidden buttons are ready for the
	/// next activation.
	/// </summary>
	public void Reset() {
		gameObject.SetActive(false);
		Init();
	}

    public void Fade(FadeInfo fadeInfo) {
        Image[] images = gameObject.GetComponentsInChildren<Image>(true);
        for (int i = 0; i < images.Length; i++) {
            // The OK and cancel images join the fade only while shown, so hidden buttons are not
            // faded into view; the outline is never faded.
            if (images[i].gameObject != okButton || okButton.activeSelf) {
                if (images[i].gameObject != cancelButton || cancelButton.activeSelf) {
                    if (images[i].gameObject != outline)
                        fadeInfo.fadingObjects.Add(images[i].gameObject);
                }
            }
        }

        fadeInfo.fadingObjects.Add(spiritName.gameObject);

		// Only the current language's key glyphs are faded; the other three sets are left as they
		// are.
		TextMeshProUGUI[] texts;
		if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.SIMPLIFIED_CHINESE) {
			texts = simplifiedChinese.GetComponentsInChildren<TextMeshProUGUI>(true);
		} else if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.TRADITIONAL_CHINESE) {
			texts = traditionalChinese.GetComponentsInChildren<TextMeshProUGUI>(true);
		} else if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.CYRILLIC) {
			texts = cyrillic.GetComponentsInChildren<TextMeshProUGUI>(true);
		} else {
			texts = latin.GetComponentsInChildren<TextMeshProUGUI>(true);
		}

        for (int i = 0; i < texts.Length; i++) {
            fadeInfo.fadingObjects.Add(texts[i].gameObject);
        }
    }

	public void KeySelected(GameObject key) {
		// The outline is drawn only while the name is shorter than 10 characters, reparented onto
		// the key and centred so it follows it.
		if (spiritName.text.Length < 10) {
			outline.SetActive(true);
			outline.transform.SetParent(key.transform);
			outline.transform.localPosition = Vector3.zero;
		}
    }

	public void KeyUnselected(GameObject key) {
       outline.SetActive(false);
	}
	
	public void KeyPressed(GameObject key) {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_CLICK);
        // The reveal checks use the length before this key is added: the first key fades cancel in
        // and the second fades OK in, so OK needs at least two characters.
        if (spiritName.text.Length == 0) {
            FadeInfo fade1 = new FadeInfo(true, 0.5f, true);
            fade1.duration = 0.25f;
            fade1.fadingObjects.Add(cancelButton);
            StartCoroutine(FindObjectOfType<FadeManager>().Fade(fade1));
        }
		
        if (spiritName.text.Length == 1) {
            FadeInfo fade2 = new FadeInfo(true, 0.5f, true);
            fade2.duration = 0.25f;
            fade2.fadingObjects.Add(okButton);
            StartCoroutine(FindObjectOfType<FadeManager>().Fade(fade2));
        }

        // After eight characters, presses still play the click sound but add nothing.
        if (spiritName.text.Length < 8) {
            int index = uiItems.IndexOf(key);
            string c ="";
            if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.SIMPLIFIED_CHINESE) {
                c = simplifiedChinese.GetComponentsInChildren<TextMeshProUGUI>(true)[index].text;
            } else if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.TRADITIONAL_CHINESE) {
                c = traditionalChinese.GetComponentsInChildren<TextMeshProUGUI>(true)[index].text;
            } else if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.CYRILLIC) {
                c = cyrillic.GetComponentsInChildren<TextMeshProUGUI>(true)[index].text;
                // For Cyrillic and Latin the first character keeps the key's case and later ones
                // are lowercased, e.g. keys A, B, C give "Abc".
                c = spiritName.text == "" ? c : c.ToLower();
            } else {
                c = latin.GetComponentsInChildren<TextMeshProUGUI>(true)[index].text;
                c = spiritName.text == "" ? c : c.ToLower();
            }
            spiritName.text += c;
        }
    }
	
	public void CancelSelected() {
        // Drops the last character, then hides buttons at mirrored thresholds: going from one
        // character to none fades cancel out, and going from two to one fades OK out.
        spiritName.text = spiritName.text.Remove(spiritName.text.Length - 1, 1);
		if (spiritName.text.Length == 0) {
			FadeInfo fade1 = new FadeInfo(true, 0.5f, true);
			fade1.fadeIn = false;
			fade1.duration = 0.25f;
			fade1.fadingObjects.Add(cancelButton);
			StartCoroutine(FindObjectOfType<FadeManager>().Fade(fade1));
			
			// Focus is picked again through GamepadGetFocus because the cancel button is fading
			// out.
			if (ControllerManager.IsGamepadEnabled()) {
				GamepadGetFocus();
			}
		}
		if (spiritName.text.Length == 1) {
			FadeInfo fade2 = new FadeInfo(true, 0.5f, true);
			fade2.fadeIn = false;
			fade2.duration = 0.25f;
			fade2.fadingObjects.Add(okButton);
			StartCoroutine(FindObjectOfType<FadeManager>().Fade(fade2));
		}
	}

	public void OkSelected() {
        // A correct name hides the gamepad pointer before GameScreen takes over; a wrong one
        // counts an error and shakes the name, and the typed text stays.
        if (spiritName.text == zeparName) {
            if (ControllerManager.IsGamepadEnabled()) {
                FindObjectOfType<ControllerManager>().SetPointerVisible(false);
            }
   			FindObjectOfType<GameScreen>().UnlockEvocationNameParagraph(paragraphToUnlock);
		} else {
			FindObjectOfType<ScoreManager>().AddError();
			StartCoroutine(Shake());
		}
	}
	
	/// <summary>
	/// Moves the name left and right around its start x in a shrinking range. With the defaults it
	/// swings to -10, then to +10 (one shake, range halves to 5), then to -5, then to +5 (two
	/// shakes). It then snaps back to centre, re-enables input and restores gamepad focus.
	/// </summary>
	private IEnumerator Shake() {
		FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MISTAKE);

        Transform spiritNameTransform = spiritName.gameObject.transform;
		shakeCenterX = spiritNameTransform.position.x;
		shakeDirection = -1.0f;
		shakeCurrentMagnitude = shakeMagnitude;
		numShakes = 0;
		
		FindObjectOfType<InputManager>().DisableAll();
        
        while (true) {
            // Note: we update the position directly instead of using a translation so that the shake is framerate-independent
            float shakeX = spiritNameTransform.position.x + shakeDirection * shakeSpeed * Time.deltaTime;
            // Clamping lands each swing exactly on its bound, so the turn checks below fire even
            // when a frame's step overshoots.
            shakeX = Mathf.Clamp(shakeX, shakeCenterX - shakeCurrentMagnitude, shakeCenterX + shakeCurrentMagnitude);

            spiritNameTransform.position = new Vector3(shakeX, spiritNameTransform.position.y, spiritNameTransform.position.z);
            
            if (shakeDirection == -1.0f && spiritNameTransform.position.x <= (shakeCenterX - shakeCurrentMagnitude)) {
                shakeDirection = 1.0f;
            } else if (shakeDirection == 1.0f && spiritNameTransform.position.x >= (shakeCenterX + shakeCurrentMagnitude)) {
                numShakes++;
                shakeDirection = -1.0f;
                shakeCurrentMagnitude *= 0.5f;
            }            

            if (numShakes == maxShakes) {
                shakeCurrentMagnitude = shakeMagnitude;
                spiritNameTransform.position = new Vector3(shakeCenterX, spiritNameTransform.position.y, spiritNameTransform.position.z);
                
				FindObjectOfType<InputManager>().EnableAll();
				if (ControllerManager.IsGamepadEnabled()) {
					GamepadGetFocus();
				}
                
                yield break;
            }

            yield return null;
        }
	}
	
	
	/// <summary>
	/// Places the pointer 10 units right of and 10 below the item. When animated, Select is sent
	/// after the move; then Icon items get Select and keys get the outline via KeySelected.
	/// </summary>
	private IEnumerator UpdatePointer(bool animate) {
        Vector2 pos = selectedUiItem.transform.position + new Vector3(10.0f, -10.0f, 0.0f);

        if (animate) {
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(pos));
			selectedUiItem.SendMessage("Select", SendMessageOptions.DontRequireReceiver);
        } else {
            FindObjectOfType<ControllerManager>().MovePointer(pos);
        }

		if (selectedUiItem.GetComponent<Icon>() != null) {
			// Run only if its a page button (in gameplay)
			selectedUiItem.SendMessage("Select");
		} else {
			KeySelected(selectedUiItem);
		}
	}

	/// <summary>
	/// Makes this panel the controller target so Update reads the stick. Focus goes to the given
	/// item, otherwise to OK if shown, otherwise to the first entry of uiItems.
	/// </summary>
	public void GamepadGetFocus(GameObject itemWithFocus = null, bool animate = false) {
		ControllerManager.currentTarget = gameObject;
		FindObjectOfType<ControllerManager>().SetPointerVisible(true);

		if (itemWithFocus != null) {
			selectedUiItem = itemWithFocus;
		} else if (okButton.activeSelf) {
			selectedUiItem = okButton;
		} else {
			selectedUiItem = uiItems[0];
		}

		if (animate) {
			StartCoroutine(UpdatePointer(true));
		} else {
			selectedUiItem.SendMessage("Select", SendMessageOptions.DontRequireReceiver);
			StartCoroutine(UpdatePointer(false));
		}
	}
	
	/// <summary>
	/// Icon items are clicked and selected again; anything else is treated as a typed key.
	/// </summary>
	private void GamepadOk() {
		if (selectedUiItem != null) {
     		if (selectedUiItem.GetComponent<Icon>() != null) {
    	 	    selectedUiItem.GetComponent<Icon>().Click();
	            selectedUiItem.SendMessage("Select", SendMessageOptions.DontRequireReceiver);
      	    } else {
            	KeyPressed(selectedUiItem);
      		}
		}
 	}
 	
 	private void GamepadRestore() {
 		GamepadGetFocus();
 	}
 	
	void Update() {
		if (FindObjectOfType<InputManager>().IsInputDisabled(false)) {
			return;
		}

		if (ControllerManager.IsGamepadEnabled() && ControllerManager.currentTarget == gameObject) {
			Vector2 dir = Gamepad.current.leftStick.value.normalized;

			// A held stick is throttled by SkipFrame; a released stick only resets
			// ControllerManager's timer.
			if (dir != Vector2.zero) {
				if (ControllerManager.SkipFrame()) {
					return;
				}
			} else {
				ControllerManager.ResetTimer();
				return;
			}
			
			// Moves to the nearest item in the stick's direction and clears the old highlight
			// first. If nothing lies that way and the stick points right, focus passes to
			// GameScreenPageRight together with the current item.
			GameObject newSelectedUiItem = ControllerManager.GetNearestUiItem(dir, selectedUiItem, uiItems);
			if (newSelectedUiItem != null) {
				
     			if (selectedUiItem.GetComponent<Icon>() != null) {
    	 	    	selectedUiItem.SendMessage("Unselect");
      	    	} else {
            		KeyUnselected(selectedUiItem);
      			}

				selectedUiItem = newSelectedUiItem;
				StartCoroutine(UpdatePointer(true));
			} else if (ControllerManager.IsRightDirection(dir)) {
				if (selectedUiItem.GetComponent<Icon>() != null) {
    	 	    	selectedUiItem.SendMessage("Unselect");
      	    	} else {
            		KeyUnselected(selectedUiItem);
      			}
      			
				FindObjectOfType<GameScreenPageRight>().GamepadGetFocus(dir, selectedUiItem);
			}
		}
	}
	
	/// <summary>
	/// The highlight is cleared before GameScreenPageRight turns the page.
	/// </summary>
	private void GamepadPageButtonRight() {
 		if (selectedUiItem.GetComponent<Icon>() != null) {
    	 	selectedUiItem.SendMessage("Unselect");
      	} else {
            KeyUnselected(selectedUiItem);
      	}
		FindObjectOfType<GameScreenPageRight>().GamepadPageButtonRight();
	}
 	
	private void GamepadPageButtonLeft() {
 		if (selectedUiItem.GetComponent<Icon>() != null) {
    	 	selectedUiItem.SendMessage("Unselect");
      	} else {
            KeyUnselected(selectedUiItem);
      	}
		FindObjectOfType<GameScreenPageRight>().GamepadPageButtonLeft();
	}

	/// <summary>
	/// Does nothing while the options page is shown; otherwise clears any highlight and opens
	/// options.
	/// </summary>
	private void OpenMenu() {
		if (FindAnyObjectByType<GameScreen>().CurrentPage() == PageType.OPTIONS) {
			return;
		}
		if (selectedUiItem != null) {
 			if (selectedUiItem.GetComponent<Icon>() != null) {
	            selectedUiItem.SendMessage("Unselect");
			} else {
				KeyUnselected(selectedUiItem);
			}
		}
		StartCoroutine(FindObjectOfType<GameScreen>().ShowOptions());

	}
}
