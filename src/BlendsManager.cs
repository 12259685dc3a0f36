/*
 * Runs a three-slot blend panel: slot 0 holds an occult power icon and slots 1 and 2 hold
 * ingredient icons. CreateBlendCoroutine turns the slotted icons into item indices through
 * IngredientIconsManager and PlayerState, then searches blends for a recipe. On a match it shrinks
 * the icons, removes the used items from PlayerState and sends GameScreen to the unlocked
 * paragraph; otherwise it records an error and shakes the icons. Gamepad methods keep
 * selectedUiItem and the shared ControllerManager.currentTarget in step, so Update moves focus
 * here only while this panel owns it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class BlendsManager : MonoBehaviour
{
    /// <summary>
    /// Indexed by slot: index 0 is the occult power slot and 1 and 2 are the ingredient slots.
    /// Several loops hard-code three entries, so each array needs at least three elements in that
    /// order.
    /// </summary>
    public GameObject[] slots, outlines, ghosts;
    public GameObject okButton, resetButton;
    /// <summary>
    /// Searched in array order by CreateBlendCoroutine; the first recipe whose power and both
    /// ingredients match is used.
    /// </summary>
    public Blend[] blends;
    public GameObject filler, title;
    /// <summary>
    /// Item with gamepad focus; null until a GamepadGetFocus overload assigns it.
    /// </summary>
    GameObject selectedUiItem;
    /// <summary>
    /// Fixed navigable items; GetUiItems adds the icons currently placed in the slots.
    /// </summary>
    public List<GameObject> uiItems;

    /// <summary>
    /// Fills the title with localized text and the title font, both taken from the
    /// LocalizableTextsManager found in the scene.
    /// </summary>
    public void Init()
    {
        title.GetComponent<TextMeshProUGUI>().text =
            FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().titles[5];
        title.GetComponent<TextMeshProUGUI>().font =
            FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
    }

    /// <summary>
    /// Only appends to fadeInfo; the caller runs the fade. Unlike FadeOut it adds neither the
    /// buttons nor any slotted icons.
    /// </summary>
    public void FadeIn(FadeInfo fadeInfo)
    {
        fadeInfo.fadingObjects.Add(gameObject);
        for (int i = 0; i < 3; i++)
        {
            fadeInfo.fadingObjects.Add(slots[i]);
        }
        fadeInfo.fadingObjects.Add(filler);
        fadeInfo.fadingObjects.Add(title);
    }

    /// <summary>
    /// Also adds each slot's icon when present, plus both buttons, so everything shown fades out
    /// together.
    /// </summary>
    public void FadeOut(FadeInfo fadeInfo)
    {
        fadeInfo.fadingObjects.Add(gameObject);
        for (int i = 0; i < 3; i++)
        {
            fadeInfo.fadingObjects.Add(slots[i]);
            Icon icon = slots[i].GetComponentInChildren<Icon>();
            if (icon != null)
            {
                fadeInfo.fadingObjects.Add(icon.gameObject);
            }
        }
        fadeInfo.fadingObjects.Add(okButton);
        fadeInfo.fadingObjects.Add(resetButton);
        fadeInfo.fadingObjects.Add(filler);
        fadeInfo.fadingObjects.Add(title);
    }

    /// <summary>
    /// Passing true finds DraggableIngredient components even on objects the fade left inactive.
    /// </summary>
    public void RemoveIngredientsAfterFadeOut()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            DraggableIngredient draggableIngredient =
                slots[i].GetComponentInChildren<DraggableIngredient>(true);
            if (draggableIngredient != null)
            {
                draggableIngredient.ResetIcon();
            }
        }
    }

    /// <summary>
    /// Returns each slotted icon, inactive ones included, to IngredientIconsManager.Show instead of
    /// resetting it.
    /// </summary>
    public void RemoveAndShowIngredientsAfterFadeOut()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            Icon icon = slots[i].GetComponentInChildren<Icon>(true);
            if (icon != null)
            {
                FindObjectOfType<IngredientIconsManager>().Show(icon);
            }
        }
    }

    /// <summary>
    /// Same FadeInfo as HideResetButton except the first flag is true. The fade runs as a coroutine
    /// on this component, so Unity stops it if this object is deactivated.
    /// </summary>
    public void ShowResetButton()
    {
        FadeInfo fadeInfo = new FadeInfo(true, 0.25f, true);
        fadeInfo.fadingObjects.Add(resetButton);
        StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
    }

    public void ShowOkButton()
    {
        FadeInfo fadeInfo = new FadeInfo(true, 0.25f, true);
        fadeInfo.fadingObjects.Add(okButton);
        StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
    }

    /// <summary>
    /// True outlines only the occult power slot; false outlines both ingredient slots.
    /// </summary>
    public void ShowOutline(bool occultPowerSlot)
    {
        if (occultPowerSlot)
        {
            outlines[0].SetActive(true);
        }
        else
        {
            outlines[1].SetActive(true);
            outlines[2].SetActive(true);
        }
    }
    
    public void HideOutlines()
    {
        for (int i = 0; i < 3; i++)
        {
            outlines[i].SetActive(false);
        }
    }
    
    /// <summary>
    /// Activates the slot's ghost and swaps its sprite. HideGhost only deactivates it, so the last
    /// sprite stays assigned.
    /// </summary>
    public void ShowGhost(int index, Sprite sprite)
    {
        ghosts[index].SetActive(true);
        ghosts[index].GetComponent<Image>().sprite = sprite;
    }
    
    public void HideGhost(int index)
    {
        ghosts[index].SetActive(false);
    }

    /// <summary>
    /// Plays the release sound, fades both buttons out and returns every slotted icon through
    /// IngredientIconsManager.Show. Reset below calls ResetIcon instead.
    /// </summary>
    public void ResetIngredients()
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.ICON_RELEASE);
        HideResetButton();
        HideOkButton();
        for (int i = 0; i < 3; i++)
        {
            Icon icon = slots[i].GetComponentInChildren<Icon>(true);
            if (icon != null)
            {
                FindObjectOfType<IngredientIconsManager>().Show(icon);
            }
        }
    }

    /// <summary>
    /// Relies on each slotted Icon having a DraggableIngredient on the same GameObject.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < 3; i++)
        {
            Icon icon = slots[i].GetComponentInChildren<Icon>(true);
            if (icon != null)
            {
                icon.GetComponent<DraggableIngredient>().ResetIcon();
            }
        }
    }

    /// <summary>
    /// Wraps the coroutine so a plain void callback can start it on this component.
    /// </summary>
    public void CreateBlend()
    {
        StartCoroutine(CreateBlendCoroutine());
    }

    /// <summary>
    /// Precondition: all three slots hold an icon. Each icon maps to a position in a PlayerState
    /// list, and that entry's index is the stable value a Blend stores.
    /// </summary>
    public IEnumerator CreateBlendCoroutine()
    {
        IngredientIconsManager ingredientIconsManager = FindObjectOfType<IngredientIconsManager>();
        PlayerState playerState = FindObjectOfType<PlayerState>();

        int occultPowerIndex = playerState.occultPowers[ingredientIconsManager.GetOccultPowerIndex(slots[0].GetComponentInChildren<Icon>())].index;
        int firstIngredientIndex = playerState.ingredients[ingredientIconsManager.GetIngredientIndex(slots[1].GetComponentInChildren<Icon>())].index;
        int secondIngredientIndex = playerState.ingredients[ingredientIconsManager.GetIngredientIndex(slots[2].GetComponentInChildren<Icon>())].index;

        // Ingredient order does not matter: a recipe with ingredients {4, 7} also accepts slots
        // holding 7 and then 4.
        for (int i = 0; i < blends.Length; i++)
        {
            if (blends[i].occultPower == occultPowerIndex &&
                blends[i].ingredients.Contains(firstIngredientIndex) &&
                blends[i].ingredients.Contains(secondIngredientIndex))
            {
                // Input stays disabled at the end of this branch; only the failure path below
                // re-enables it.
                FindObjectOfType<InputManager>().DisableAll();
                FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MORTAR);
                // Waits for the shrink, which also resets the slot icons, before changing the
                // player's inventory.
                yield return StartCoroutine(Shrink());

                // Entries are found from the recipe's own indices rather than from the slot icons.
                // Because matching ignores order, they name the same items.
                IngredientData[] usedData = new IngredientData[3];
                usedData[0] = playerState.occultPowers[playerState.OccultPowerPosition(blends[i].occultPower)];
                usedData[1] = playerState.ingredients[playerState.IngredientPosition(blends[i].ingredients[0])];
                usedData[2] = playerState.ingredients[playerState.IngredientPosition(blends[i].ingredients[1])];
                // All three lookups finish before any removal, so an earlier Remove cannot shift a
                // position still to be found.
                playerState.occultPowers.Remove(usedData[0]);
                playerState.ingredients.Remove(usedData[1]);
                playerState.ingredients.Remove(usedData[2]);
                FindObjectOfType<IngredientIconsManager>().Refresh();

                GameScreen gameScreen = FindObjectOfType<GameScreen>();
                // Started without yield and followed by yield break, so this coroutine ends while
                // the paragraph change keeps running.
                StartCoroutine(gameScreen.SetCurrentParagraph(blends[i].paragraphToUnlock));

                yield break;
            }
        }

        // Failure path: counts an error and blocks input only while the icons shake.
        FindObjectOfType<ScoreManager>().AddError();
        FindObjectOfType<InputManager>().DisableAll();
        yield return StartCoroutine(Shake());
        FindObjectOfType<InputManager>().EnableAll();
    }

    /// <summary>
    /// Scales every slot icon from 1.25 down toward zero over 0.25 of accumulated frame time, then
    /// resets each slot's DraggableIngredient. t is computed before time advances, so the last
    /// scale drawn is above zero. At 60 fps the reset comes after about 15 frames.
    /// </summary>
    IEnumerator Shrink()
    {
        float duration = 0.25f;
        float time = 0f;
        while (true)
        {
            float t = time / duration;

            for (int i = 0; i < slots.Length; i++)
            {
                slots[i].GetComponentInChildren<Icon>().transform.localScale =
                    Vector3.Lerp(1.25f * Vector3.one, Vector3.zero, t);
            }

            time += Time.deltaTime;
            if (time >= duration)
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    slots[i].GetComponentInChildren<DraggableIngredient>().ResetIcon();
                }
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Slides all icons left and right at shakeSpeed per second, clamped to a band around each
    /// icon's starting x. Slot 0's icon decides when to turn. Trace: it moves left to −10, then
    /// right to +10 (numShakes 1, band halves to 5), then left to −5, then right to +5 (numShakes
    /// 2), and the shake stops.
    /// </summary>
    IEnumerator Shake()
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MISTAKE);
        float initialShakeSpeed = 10f;
        float shakeSpeed = 500f;
        int maxShakes = 2;

        // World x captured once, so clamping stays relative to each icon's starting point.
        List<float> shakeCentersX = new List<float>();
        for (int i = 0; i < 3; i++)
        {
            shakeCentersX.Add(slots[i].GetComponentInChildren<Icon>().transform.position.x);
        }

        float shakeDirection = -1f;
        float shakeCurrentMagnitude = initialShakeSpeed;
        int numShakes = 0;
        while (true)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                Transform icon = slots[i].GetComponentInChildren<Icon>().transform;
                float x = icon.position.x + shakeDirection * shakeSpeed * Time.deltaTime;
                x = Mathf.Clamp(x, shakeCentersX[i] - shakeCurrentMagnitude, shakeCentersX[i] + shakeCurrentMagnitude);
                icon.position = new Vector3(x, icon.position.y, icon.position.z);
            }

            Transform reference = slots[0].GetComponentInChildren<Icon>().transform;
            if (shakeDirection == -1f && reference.position.x <= shakeCentersX[0] - shakeCurrentMagnitude)
            {
                shakeDirection = 1f;
            }
            else if (shakeDirection == 1f && reference.position.x >= shakeCentersX[0] + shakeCurrentMagnitude)
            {
                numShakes++;
                shakeDirection = -1f;
                // Halving narrows the clamp at once, so the next frame pulls icons inside the
                // smaller band.
                shakeCurrentMagnitude *= 0.5f;
            }

            if (numShakes == maxShakes)
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    Transform icon = slots[i].GetComponentInChildren<Icon>().transform;
                    // Snaps to the slot's local origin rather than to the captured centres.
                    icon.localPosition = Vector3.zero;
                }
                // Shows the pointer again; GamepadOk hides it when OK is pressed.
                if (ControllerManager.IsGamepadEnabled())
                {
                    FindObjectOfType<ControllerManager>().SetPointerVisible(true);
                }
                yield break;
            }

            yield return null;
        }
    }

    public void HideResetButton()
    {
        FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);
        fadeInfo.fadingObjects.Add(resetButton);
        StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
    }

    public void HideOkButton()
    {
        FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);
        fadeInfo.fadingObjects.Add(okButton);
        StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
    }

    /// <summary>
    /// Checks direct parentage only; an icon nested deeper under a slot is not counted.
    /// </summary>
    public bool IsIngredientIconInBlends(Icon icon)
    {
        for (int i = 0; i < 3; i++)
        {
            if (icon.transform.parent == slots[i].transform)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts slots with an active Icon beneath them; GetComponentInChildren without true skips
    /// inactive ones.
    /// </summary>
    public int NumIngredients()
    {
        int numIngredients = 0;
        for (int i = 0; i < 3; i++)
        {
            if (slots[i].GetComponentInChildren<Icon>() != null)
            {
                numIngredients++;
            }
        }
        Debug.Log("NUM INGREDIENTS: " + numIngredients);
        return numIngredients;
    }

    public IEnumerator UpdatePointer(bool animate)
    {
        // Target is the item's world position plus (20, −20). For example, an item at (100, 200)
        // puts the pointer at (120, 180).
        Vector2 newPosition = selectedUiItem.transform.position + 20f * new Vector3(1f, -1f, 0f);
        // Only the animated path sends Select, and only once the pointer arrives; the immediate
        // path leaves Select to the caller.
        if (animate)
        {
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(newPosition));
            selectedUiItem.SendMessage("Select");
        }
        else
        {
            FindObjectOfType<ControllerManager>().MovePointer(newPosition);
        }
    }

    /// <summary>
    /// Without an explicit item, focus goes to the OK button if it is active, otherwise to the
    /// first slot holding an icon. If neither exists, selectedUiItem keeps its previous value.
    /// </summary>
    public void GamepadGetFocus(GameObject itemWithFocus = null, bool animate = false)
    {
        // Update on this component reacts to the stick only while currentTarget is this object.
        ControllerManager.currentTarget = gameObject;
        FindObjectOfType<ControllerManager>().SetPointerVisible(true);
        if (itemWithFocus != null)
        {
            selectedUiItem = itemWithFocus;
        }
        else
        {
            if (okButton.activeSelf)
            {
                selectedUiItem = okButton;
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    if (slots[i].GetComponentInChildren<Icon>() != null)
                    {
                        selectedUiItem = slots[i].GetComponentInChildren<Icon>().gameObject;
                        break;
                    }
                }
            }
        }
        if (animate)
        {
            StartCoroutine(UpdatePointer(true));
        }
        else
        {
            selectedUiItem.SendMessage("Select");
            StartCoroutine(UpdatePointer(false));
        }
    }

    /// <summary>
    /// Entry from a neighbouring panel. With no item in that direction it falls back to the default
    /// choice of the overload above.
    /// </summary>
    public void GamepadGetFocus(Vector2 direction, GameObject fromUiItem)
    {
        ControllerManager.currentTarget = gameObject;
        GameObject nearestUiItem = ControllerManager.GetNearestUiItem(direction, fromUiItem, GetUiItems());
        if (nearestUiItem != null)
        {
            // The first time focus comes from another panel, no item of this one has had it yet.
            if (selectedUiItem != null)
            {
                selectedUiItem.SendMessage("Unselect");
            }
            selectedUiItem = nearestUiItem;
            selectedUiItem.SendMessage("Select");
            StartCoroutine(UpdatePointer(true));
        }
        else
        {
            GamepadGetFocus();
        }
    }

    /// <summary>
    /// Only the reset and OK buttons respond. After reset, focus moves to the ingredient panel on
    /// the ingredients page and to the left page otherwise.
    /// </summary>
    void GamepadOk()
    {
        if (selectedUiItem == resetButton)
        {
            selectedUiItem.GetComponent<Icon>().Click();
            if (FindObjectOfType<GameScreen>().CurrentPage() == PageType.INGREDIENTS)
            {
                FindObjectOfType<IngredientIconsManager>().GamepadGetFocus();
            }
            else
            {
                FindObjectOfType<GameScreenPageLeft>().GamepadGetFocus();
            }
        }
        else if (selectedUiItem == okButton)
        {
            selectedUiItem.GetComponent<Icon>().Click();
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
    }

    /// <summary>
    /// Rebuilt on every call so slotted icons are navigable; true lets FindObjectOfType find an
    /// inactive IngredientIconsManager.
    /// </summary>
    public List<GameObject> GetUiItems()
    {
        List<GameObject> result = new List<GameObject>();
        result.AddRange(uiItems);
        result.AddRange(FindObjectOfType<IngredientIconsManager>(true).GetUiItemsInBlend());
        return result;
    }

    void Update()
    {
        // Acts only when input is enabled, a gamepad is active and this panel owns focus.
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false) && ControllerManager.IsGamepadEnabled() && ControllerManager.currentTarget == gameObject)
        {
            Vector2 leftStickValue = Gamepad.current.leftStick.value;
            Vector2 direction = leftStickValue.normalized;
            // A released stick resets the repeat timer. A held stick moves focus only on frames
            // that SkipFrame lets through.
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

            // Moves within the panel when an item lies that way and leaves Select to
            // UpdatePointer. Otherwise a downward push hands focus to the left page and a
            // rightward push to the right page.
            GameObject nearestUiItem = ControllerManager.GetNearestUiItem(direction, selectedUiItem, GetUiItems());
            if (nearestUiItem != null)
            {
                selectedUiItem.SendMessage("Unselect");
                selectedUiItem = nearestUiItem;
                StartCoroutine(UpdatePointer(true));
            }
            else if (ControllerManager.IsDownDirection(direction))
            {
                selectedUiItem.SendMessage("Unselect");
                FindObjectOfType<GameScreenPageLeft>().GamepadGetFocus(direction, selectedUiItem);
            }
            else if (ControllerManager.IsRightDirection(direction))
            {
                selectedUiItem.SendMessage("Unselect");
                FindObjectOfType<GameScreenPageRight>().GamepadGetFocus(direction, selectedUiItem);
            }
        }
    }

    /// <summary>
    /// Map and page handlers act only while a page is shown, and they drop this panel's selection
    /// before forwarding.
    /// </summary>
    void GamepadSwitchMapLeft()
    {
        if (FindObjectOfType<GameScreen>().CurrentPage() != PageType.UNDEFINED &&
            FindObjectOfType<GameScreenPageRight>().mapSelectorLeft.activeSelf)
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<GameScreenPageRight>().GamepadSwitchMapLeft();
        }
    }

    void GamepadSwitchMapRight()
    {
        if (FindObjectOfType<GameScreen>().CurrentPage() != PageType.UNDEFINED &&
            FindObjectOfType<GameScreenPageRight>().mapSelectorRight.activeSelf)
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<GameScreenPageRight>().GamepadSwitchMapRight();
        }
    }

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
    /// Right-stick events are forwarded without any page check.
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
    /// Ignored while options are already showing. Otherwise it clears the selection and pointer
    /// before opening them.
    /// </summary>
    void OpenMenu()
    {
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
