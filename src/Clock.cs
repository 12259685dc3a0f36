/*
 * Manages three rotating dial hands (the sun, moon and venus objects), each with a child Hand
 * component that holds a zodiacIndex, and lets a gamepad move a pointer between them. Init must
 * run first, because it caches the Hand components and the hands list that every navigation method
 * reads. ControllerManager routes button presses here by SendMessage while this object is
 * ControllerManager.currentTarget, and Update polls the left stick itself. selectedUiItem is the
 * shared focus state, and the pointer sits at its position offset by (20, -20). When hands share a
 * zodiacIndex, the one later in the sun, moon, venus order is treated as the active one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Clock : MonoBehaviour
{
    public GameObject sun;
    public GameObject moon;
    public GameObject venus;
    public TextMeshProUGUI sunIcon;
    public TextMeshProUGUI moonIcon;
    public TextMeshProUGUI venusIcon;
    public int paragraphToUnlock;

    Hand sunHand;
    Hand moonHand;
    Hand venusHand;
    /// <summary>
    /// Parent objects in the fixed order sun, moon, venus; list position decides which of two hands
    /// on the same zodiacIndex wins.
    /// </summary>
    List<GameObject> hands;
    /// <summary>
    /// Child object that carries the focused Hand. It stays null until GamepadGetFocus runs, and
    /// Update and the page and menu handlers read it without checking, so focus has to be given
    /// first.
    /// </summary>
    GameObject selectedUiItem;

    /// <summary>
    /// Must run before any other member: it fills the Hand fields and the hands list, gives the
    /// hands their starting indices 0, 9 and 2, sets the dial rotations through Reset, and fills
    /// the three labels.
    /// </summary>
    public void Init()
    {
        // Passing true includes inactive children, so the Hand is found even while the dial is
        // hidden.
        sunHand = sun.GetComponentInChildren<Hand>(true);
        moonHand = moon.GetComponentInChildren<Hand>(true);
        venusHand = venus.GetComponentInChildren<Hand>(true);
        hands = new List<GameObject>
        {
            sun,
            moon,
            venus
        };

        sunHand.zodiacIndex = 0;
        moonHand.zodiacIndex = 9;
        venusHand.zodiacIndex = 2;
        Reset();

        // icons
        TMP_FontAsset localizableFont = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.MENU_ITEM);
        sunIcon.text = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().planets[0];
        sunIcon.font = localizableFont;
        moonIcon.text = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().planets[1];
        moonIcon.font = localizableFont;
        venusIcon.text = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().planets[5];
        venusIcon.font = localizableFont;
    }

    public void Fade(FadeInfo fadeInfo)
    {
        // The clock is switched on before collecting so that it is visible while the fade runs.
        // This method only gathers objects; the fade itself is run by FadeManager with the same
        // FadeInfo, as Hide does.
        gameObject.SetActive(true);

        // Passing true includes inactive components, so every Image and text under the clock is
        // handed to the fade.
        List<Image> listImages = new List<Image>(gameObject.GetComponentsInChildren<Image>(true));
        List<TextMeshProUGUI> listTexts = new List<TextMeshProUGUI>(gameObject.GetComponentsInChildren<TextMeshProUGUI>(true));

        for (int i = 0; i < listImages.Count; ++i)
        {
            fadeInfo.fadingObjects.Add(listImages[i].gameObject);
        }
        for (int i = 0; i < listTexts.Count; ++i)
        {
            fadeInfo.fadingObjects.Add(listTexts[i].gameObject);
        }
    }

    public void Reset()
    {
        // Only the parent rotations around z are set, in degrees; the Hand zodiacIndex values are
        // left as they are.
        sun.transform.localEulerAngles = new Vector3(0, 0, 10);
        moon.transform.localEulerAngles = new Vector3(0, 0, -80);
        venus.transform.localEulerAngles = new Vector3(0, 0, 70);
    }

    public IEnumerator Hide()
    {
        // Collects this clock's graphics into the fade info and waits for FadeManager to finish,
        // so a caller can yield on Hide until the fade ends.
        FadeInfo fadeout = new FadeInfo(false, 0.25f, true);
        Fade(fadeout);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeout));
    }
    public void CheckZodiacCombination()
    {
        // Indices are passed in sun, moon, venus order. The coroutine is started on this
        // component, so it stops if the clock's GameObject is deactivated.
        StartCoroutine(FindObjectOfType<GameScreen>().CheckZodiacCombination(sun.GetComponentInChildren<Hand>().zodiacIndex, moon.GetComponentInChildren<Hand>().zodiacIndex, venus.GetComponentInChildren<Hand>().zodiacIndex));
    }

    /// <summary>
    /// Expects one of the three parent objects. It returns true when either of the other two hands
    /// is being dragged, and false for any other object.
    /// </summary>
    public bool IsDraggingOtherHand(GameObject selectedHand)
    {
        if (selectedHand == sun)
        {
            return (moonHand.IsDragging() || venusHand.IsDragging());
        }
        else if (selectedHand.gameObject == moon)
        {
            return (sunHand.IsDragging() || venusHand.IsDragging());
        }
        else if (selectedHand.gameObject == venus)
        {
            return (sunHand.IsDragging() || moonHand.IsDragging());
        }
        return false;
    }

    public IEnumerator UpdatePointer(bool animate)
    {
        // The pointer goes 20 units right of and 20 below the item, the same offset AnimateIcon
        // keeps. Only the animated branch selects the hand, after the tween ends; non-animated
        // callers call Select themselves.
        Vector2 newPointerPosition = selectedUiItem.transform.position + new Vector3(20, -20, 0);

        if (animate)
        {
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(newPointerPosition));
            selectedUiItem.GetComponent<Hand>().Select();
        }
        else
        {
            FindObjectOfType<ControllerManager>().MovePointer(newPointerPosition);
        }
    }

    /// <summary>
    /// Makes this clock the message target, shows the pointer and focuses the given hand object, or
    /// the sun's first child when none is given.
    /// </summary>
    public void GamepadGetFocus(GameObject itemWithFocus = null, bool animate = false)
    {
        ControllerManager.currentTarget = gameObject;
        FindObjectOfType<ControllerManager>().SetPointerVisible(true);
        if (itemWithFocus != null)
        {
            selectedUiItem = itemWithFocus;
        }
        else
        {
            selectedUiItem = sun.transform.GetChild(0).gameObject;
        }
        if (animate)
        {
            StartCoroutine(UpdatePointer(true));
        }
        else
        {
            // The hand is selected here because UpdatePointer(false) does not select it.
            selectedUiItem.GetComponent<Hand>().Select();
            StartCoroutine(UpdatePointer(false));
        }
    }
    /// <summary>
    /// Entry point from another panel. It keeps the hands whose offset from fromUiItem lies within
    /// the stick cone (dot product above 0.7, about 45 degrees either side) and takes the nearest.
    /// Example: for stick (1, 0), a hand at normalized offset (0.8, 0.6) scores 0.8 and is kept;
    /// one at (0.6, 0.8) scores 0.6 and is dropped.
    /// </summary>
    public void GamepadGetFocus(Vector2 direction, GameObject fromUiItem)
    {
        ControllerManager.currentTarget = gameObject;

        float nearestSqrDistance = Mathf.Infinity;
        GameObject oldUiItem = null;

        for (int i = 0; i < hands.Count; ++i)
        {
            if (Vector3.Dot(direction, Vector3.Normalize(hands[i].transform.GetChild(0).position - fromUiItem.transform.position)) > 0.7f)
            {
                float sqrDistance = Vector3.SqrMagnitude(hands[i].transform.GetChild(0).position - fromUiItem.transform.position);
                if (sqrDistance < nearestSqrDistance)
                {
                    oldUiItem = hands[i];
                    nearestSqrDistance = sqrDistance;
                }
            }
        }

        if (oldUiItem != null)
        {
            // if there is more than one hand, take the active one
            for (int i = 0; i < hands.Count; ++i)
            {
                if ((oldUiItem != hands[i]) && (oldUiItem.GetComponentInChildren<Hand>().zodiacIndex == hands[i].GetComponentInChildren<Hand>().zodiacIndex))
                {
                    // A later hand on the same zodiacIndex replaces the pick; for example, sun and
                    // venus both on index 2 gives venus. The break stops at the first later match.
                    if (hands.IndexOf(oldUiItem) < i)
                    {
                        oldUiItem = hands[i];
                        break;
                    }
                }
            }

            selectedUiItem = oldUiItem.transform.GetChild(0).gameObject;
            StartCoroutine(UpdatePointer(true));
        }
        else
        {
            // No hand lies in that direction, so focus falls back to the sun hand without
            // animation.
            GamepadGetFocus();
        }
    }

    /// <summary>
    /// Returns one Hand object per distinct zodiacIndex, keeping the last hand of each group in
    /// list order. Example: sun 0, moon 9, venus 0 gives moon and venus, because sun has a later
    /// twin.
    /// </summary>
    public List<GameObject> GetUiItems()
    {
        List<GameObject> UiItems = new List<GameObject>();
        bool oneIsActive;
        for (int i = 0; i < hands.Count; ++i)
        {
            oneIsActive = false;
            for (int j = 0; j < hands.Count; ++j)
            {
                if ((hands[i] != hands[j]) && (hands[i].GetComponentInChildren<Hand>().zodiacIndex == hands[j].GetComponentInChildren<Hand>().zodiacIndex))
                {
                    if (i < j)
                    {
                        oneIsActive = true;
                        break;
                    }
                }
            }
            if (!oneIsActive)
            {
                UiItems.Add(hands[i].GetComponentInChildren<Hand>().gameObject);
            }
        }
        return UiItems;
    }

    // Update is called once per frame
    void Update()
    {
        // The stick is polled only while input is enabled, a gamepad is in use and this clock
        // holds focus.
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            if (ControllerManager.IsGamepadEnabled() && (ControllerManager.currentTarget == this.gameObject))
            {
                Vector2 direction = UnityEngine.InputSystem.Gamepad.current.leftStick.value;
                direction = direction.normalized;
                // A released stick resets the shared repeat timer. A held stick moves focus only
                // once 0.2 s have accumulated in SkipFrame, and then every 0.2 s after that.
                if (direction != Vector2.zero)
                {
                    if (ControllerManager.SkipFrame())
                    {
                        return;
                    }
                }
                else
                {
                    ControllerManager.ResetTimer();
                    return;
                }
                // Navigation pauses while the focused hand is being dragged.
                if (!selectedUiItem.GetComponent<Hand>().IsDragging())
                {
                    // get nearest ui item in that direction
                    float nearestSqrDistance = Mathf.Infinity;
                    GameObject oldUiItem = null;

                    for (int i = 0; i < hands.Count; ++i)
                    {
                        if (hands[i] != selectedUiItem)
                        {
                            // Hands on the same zodiacIndex as the focused one are skipped.
                            if (hands[i].GetComponentInChildren<Hand>().zodiacIndex != selectedUiItem.GetComponent<Hand>().zodiacIndex)
                            {
                                if (Vector3.Dot(direction, Vector3.Normalize(hands[i].transform.GetChild(0).position - selectedUiItem.transform.position)) > 0.7f)
                                {
                                    float sqrDistance = Vector3.SqrMagnitude(hands[i].transform.GetChild(0).position - selectedUiItem.transform.position);
                                    if (sqrDistance < nearestSqrDistance)
                                    {
                                        oldUiItem = hands[i];
                                        nearestSqrDistance = sqrDistance;
                                    }
                                }
                            }
                        }
                    }

                    if (oldUiItem != null)
                    {
                        // if there is more than one hand, take the active one
                        for (int i = 0; i < hands.Count; ++i)
                        {
                            if ((oldUiItem != hands[i]) && (oldUiItem.GetComponentInChildren<Hand>().zodiacIndex == hands[i].GetComponentInChildren<Hand>().zodiacIndex))
                            {
                                if (hands.IndexOf(oldUiItem) < i)
                                {
                                    oldUiItem = hands[i];
                                    break;
                                }
                            }
                        }

                        // The old hand is unselected here; the new one is selected when the
                        // animated pointer move ends, inside UpdatePointer.
                        selectedUiItem.GetComponent<Hand>().Unselect();
                        selectedUiItem = oldUiItem.transform.GetChild(0).gameObject;
                        StartCoroutine(UpdatePointer(true));
                    }
                    else
                    {
                        // With no hand in range, a downward push passes focus to the left page and
                        // a rightward one to the right page; up and left do nothing.
                        if (ControllerManager.IsDownDirection(direction))
                        {
                            selectedUiItem.GetComponent<Hand>().Unselect();
                            FindObjectOfType<GameScreenPageLeft>().GamepadGetFocus(direction, selectedUiItem);
                        }
                        else if (ControllerManager.IsRightDirection(direction))
                        {
                            selectedUiItem.GetComponent<Hand>().Unselect();
                            FindObjectOfType<GameScreenPageRight>().GamepadGetFocus(direction, selectedUiItem);
                        }
                    }
                }
            }
        }
    }

    void GamepadUse()
    {
        // Starts a drag on the focused hand, passing null as the event data.
        if (selectedUiItem != null)
        {
            // check drag and drop
            selectedUiItem.GetComponent<Hand>().OnBeginDrag(null);
        }
    }
    /// <summary>
    /// Ends the drag, then moves focus to a later hand that now shares the dropped index, using the
    /// same later-wins rule as navigation. It then selects that hand and snaps the pointer onto it
    /// without animation.
    /// </summary>
    void GamepadReleaseIcon()
    {
        if (selectedUiItem != null)
        {
            selectedUiItem.GetComponent<Hand>().OnEndDrag(null);

            int selectedZodiacIndex = selectedUiItem.GetComponent<Hand>().zodiacIndex;
            for (int i = 0; i < hands.Count; ++i)
            {
                if ((hands[i] != selectedUiItem) && (hands[i].GetComponentInChildren<Hand>().zodiacIndex == selectedZodiacIndex))
                {
                    if (hands.IndexOf(selectedUiItem.transform.parent.gameObject) < i)
                    {
                        selectedUiItem.GetComponent<Hand>().Unselect();
                        selectedUiItem = hands[i].transform.GetChild(0).gameObject;
                        break;
                    }
                }
            }
            selectedUiItem.GetComponent<Hand>().Select();
            StartCoroutine(UpdatePointer(false));
        }
    }

    /// <summary>
    /// Ignored while no page is shown (UNDEFINED). Otherwise the hand is unselected and the request
    /// passes to the right page; the right-button handler below works the same way.
    /// </summary>
    void GamepadPageButtonLeft()
    {
        if (FindObjectOfType<GameScreen>().CurrentPage() != PageType.UNDEFINED)
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<GameScreenPageRight>().GamepadPageButtonLeft();
        }
    }
    void GamepadPageButtonRight()
    {
        if (FindObjectOfType<GameScreen>().CurrentPage() != PageType.UNDEFINED)
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<GameScreenPageRight>().GamepadPageButtonRight();
        }
    }
    /// <summary>
    /// Besides needing a page, this also requires the right page's left map selector to be active;
    /// the right-hand version checks the right selector.
    /// </summary>
    void GamepadSwitchMapLeft()
    {
        if ((FindObjectOfType<GameScreen>().CurrentPage() != PageType.UNDEFINED) && FindObjectOfType<GameScreenPageRight>().mapSelectorLeft.activeSelf)
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<GameScreenPageRight>().GamepadSwitchMapLeft();
        }
    }
    void GamepadSwitchMapRight()
    {
        if ((FindObjectOfType<GameScreen>().CurrentPage() != PageType.UNDEFINED) && FindObjectOfType<GameScreenPageRight>().mapSelectorRight.activeSelf)
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<GameScreenPageRight>().GamepadSwitchMapRight();
        }
    }
    /// <summary>
    /// The start and end of a right-stick push go straight to the right page, whichever page is
    /// current.
    /// </summary>
    void GamepadRightStickStarted()
    {
        FindObjectOfType<GameScreenPageRight>().GamepadRightStickStarted();
    }
    void GamepadRightStickEnded()
    {
        FindObjectOfType<GameScreenPageRight>().GamepadRightStickEnded();
    }

    /// <summary>
    /// Ignored on the options page. Otherwise it unselects the hand and hides the pointer when
    /// focus exists, then starts the options screen.
    /// </summary>
    void OpenMenu()
    {
        // check page != options
        if (FindAnyObjectByType<GameScreen>().CurrentPage() == PageType.OPTIONS)
        {
            return;
        }
        if (selectedUiItem != null)
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
        StartCoroutine(FindObjectOfType<GameScreen>().ShowOptions());
    }
}
