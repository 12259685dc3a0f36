/*
 * Runs the title screen's two-page spread: it fades page objects in and out through FadeManager,
 * highlights left-page menu items by underlining and enlarging them, and sends menu clicks to the
 * file-selection, options, credits or exit flows. currentPage records which right-hand content is
 * showing, and HideCurrentPage uses it to add the matching objects to a FadeInfo before a fade
 * runs. currentMenuItem and previousMenuItem let a click be rolled back when credits end or the
 * exit popup closes. With a gamepad, Update moves focus between uiItems by stick direction and
 * passes focus to the open right-hand page on a rightward push with no neighbour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;

public class TitleScreen : MonoBehaviour
{
    public ScreenManager screenManager;
    public TitleScreenPageLeft pageLeft;
    public TitleScreenPageRight pageRight;

    /// <summary>
    /// Decides what HideCurrentPage fades and whether a rightward stick push in Update can pass
    /// focus to another page.
    /// </summary>
    [HideInInspector] public TitlePageType currentPage;

    /// <summary>
    /// Menu item whose page is open; it keeps its highlight because MenuItemUnselected returns
    /// early for it.
    /// </summary>
    GameObject currentMenuItem;
    /// <summary>
    /// Item that was current before the last click, restored by the credits branch and by
    /// ClosePopup.
    /// </summary>
    GameObject previousMenuItem;
    /// <summary>
    /// Set once the score page's main-menu text is clicked, so MainMenuTextUnselected cannot clear
    /// its highlight during the transition.
    /// </summary>
    bool mainMenuTextSelected;

    /// <summary>
    /// Item that currently has gamepad focus; it stays null until a GamepadGetFocus overload runs,
    /// and UpdatePointer, GamepadOk and Update read it.
    /// </summary>
    GameObject selectedUiItem;
    /// <summary>
    /// Candidate items searched by ControllerManager.GetNearestUiItem when the stick moves.
    /// </summary>
    public List<GameObject> uiItems;

    /// <summary>
    /// Sets the spheres page up with no fade, localizing each menu item and resizing its rect to
    /// fit the text.
    /// </summary>
    public void ShowImmediately()
    {
        currentPage = TitlePageType.SPHERES;

        pageLeft.gameObject.SetActive(true);
        pageRight.gameObject.SetActive(true);

        // resize menu items
        for(int i = 0; i < pageLeft.menuItems.Count; i++)
        {
            // text
            GameObject menuItemGo = pageLeft.menuItems[i];
            TextMeshProUGUI menuItem = menuItemGo.GetComponent<TextMeshProUGUI>();
            // Item i takes mainMenu[i], so the localized list needs at least as many entries as
            // menuItems, in the same order.
            menuItem.text = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().mainMenu[i];
            menuItem.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.MENU_ITEM);

            // size
            RectTransform rectTransform = menuItemGo.GetComponent<RectTransform>();
            // Width becomes the text's preferred width, so the rect fits the localized label;
            // height is kept.
            rectTransform.sizeDelta = new Vector2(menuItem.preferredWidth, rectTransform.rect.height);
        }
    }

    /// <summary>
    /// Clears any leftover menu highlight, fades in both pages' ornaments, the spheres, title, menu
    /// items and dividers, then starts music track 0 and takes gamepad focus.
    /// </summary>
    public IEnumerator Show()
    {
        UnsetCurrentMenuItem();

        currentPage = TitlePageType.SPHERES;

        FadeInfo fadeInfo = new FadeInfo(true, 0.25f, true);
        fadeInfo.fadingObjects.Add(pageRight.ornament);
        fadeInfo.fadingObjects.Add(pageRight.spheres);
        fadeInfo.fadingObjects.Add(pageLeft.ornament);
        fadeInfo.fadingObjects.Add(pageLeft.title);
        fadeInfo.fadingObjects.AddRange(pageLeft.menuItems);
        fadeInfo.fadingObjects.AddRange(pageLeft.dividers);
        // Waiting here means the music and gamepad focus start only after the fade ends.
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        // Not awaited, so music runs alongside the rest of the screen.
        StartCoroutine(FindObjectOfType<MusicPlayer>().Play(0));

        if(ControllerManager.IsGamepadEnabled())
        {
            GamepadGetFocus();
        }
    }

    /// <summary>
    /// Fills the end-of-game score panel on the left page, restores the main-menu text's normal
    /// style, then fades out the credits objects. scoreValues is written at indices 0 to 3, and the
    /// loop indexes scoreValues and texts.scores by scoreNames, so those lists must be at least as
    /// long.
    /// </summary>
    public IEnumerator ShowScorePage(int numErrors, int numIntuitions, int numRevelations, bool disease, int sphereIndex)
    {
        // title page
        pageRight.ornament.SetActive(true);
        pageRight.spheres.SetActive(true);
        pageLeft.title.SetActive(false);
        pageLeft.ornament.SetActive(true);
        pageLeft.mainMenu.SetActive(true);

        LocalizableTexts texts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();

        // score page
        pageLeft.scoreNames[0].transform.parent.parent.gameObject.SetActive(true);
        pageLeft.scoreTitle.gameObject.SetActive(true);
        pageLeft.scoreTitle.text = texts.miscellaneous[6];
        pageLeft.scoreTitle.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
        for(int i = 0; i < pageLeft.scoreNames.Count; i++)
        {
            pageLeft.scoreValues[i].gameObject.SetActive(true);
            pageLeft.scoreNames[i].gameObject.SetActive(true);
            pageLeft.scoreNames[i].text = texts.scores[i];
            pageLeft.scoreNames[i].font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
        }
        // Exactly 100 errors shows "99+"; any other count prints as is, e.g. 42 shows "42".
        pageLeft.scoreValues[0].text = numErrors == 100 ? "99+" : numErrors.ToString();
        pageLeft.scoreValues[0].font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
        pageLeft.scoreValues[1].text = numIntuitions.ToString();
        pageLeft.scoreValues[1].font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
        pageLeft.scoreValues[2].text = numRevelations.ToString();
        pageLeft.scoreValues[2].font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
        pageLeft.scoreValues[3].text = disease ? texts.options[9] : texts.options[10];
        pageLeft.scoreValues[3].font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);

        // sphereIndex must be a valid index into spheresSprites.
        pageLeft.spheres.sprite = pageLeft.spheresSprites[sphereIndex];
        pageLeft.spheres.gameObject.SetActive(true);

        pageLeft.mainMenu.GetComponent<TextMeshProUGUI>().text = texts.options[14];
        pageLeft.mainMenu.GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.MENU_ITEM);
        // The main-menu text may keep the clicked style from an earlier score page.
        mainMenuTextSelected = false;
        // With the flag cleared, this call resets the text to normal style at size 30.
        MainMenuTextUnselected();

        // fade
        FadeInfo fadeInfo = new FadeInfo(false, 1.0f, true);

        // credits
        CreditsManager creditsManager = FindObjectOfType<CreditsManager>();
        fadeInfo.fadingObjects.Add(creditsManager.gameObject);
        fadeInfo.fadingObjects.Add(creditsManager.thanks.gameObject);

        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        // achievements
        if(sphereIndex == 8)
        {
            GlobalDataManager.AddAchievement("FIXED_STARS");
        }
    }

    // main menu item text functions
    void MainMenuTextSelected()
    {
        // Hover highlight for the score page's main-menu text.
        TextMeshProUGUI text = pageLeft.mainMenu.GetComponent<TextMeshProUGUI>();

        // The sound plays only when the text is not already underlined, so repeated hover events
        // stay silent.
        if(text.fontStyle != FontStyles.Underline)
        {
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER);
        }

        text.fontStyle = FontStyles.Underline;
        text.fontSize = 36;
    }

    void MainMenuTextUnselected()
    {
        if(mainMenuTextSelected)
        {
            return;
        }

        TextMeshProUGUI text = pageLeft.mainMenu.GetComponent<TextMeshProUGUI>();

        text.fontStyle = FontStyles.Normal;
        text.fontSize = 30;
    }

    /// <summary>
    /// The flag is set before the transition starts, so a later unhover cannot remove the
    /// highlight.
    /// </summary>
    void MainMenuTextClicked()
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);

        mainMenuTextSelected = true;

        StartCoroutine(ShowMainMenu());
    }

    /// <summary>
    /// Runs two fades in sequence: it fades out the score panel, deactivates its container and
    /// resets menu state, then reuses the same FadeInfo to fade in the title, menu items and
    /// dividers. The pointer is hidden for the transition and shown again by GamepadGetFocus.
    /// </summary>
    IEnumerator ShowMainMenu()
    {
        // disable pointer from moving while transition
        if(ControllerManager.IsGamepadEnabled())
        {
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }

        FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);
        fadeInfo.fadingObjects.Add(pageLeft.scoreTitle.gameObject);
        for(int i = 0; i < pageLeft.scoreNames.Count; i++)
        {
            fadeInfo.fadingObjects.Add(pageLeft.scoreNames[i].gameObject);
            fadeInfo.fadingObjects.Add(pageLeft.scoreValues[i].gameObject);
        }
        fadeInfo.fadingObjects.Add(pageLeft.spheres.gameObject);
        fadeInfo.fadingObjects.Add(pageLeft.mainMenu);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        pageLeft.scoreNames[0].transform.parent.parent.gameObject.SetActive(false);

        UnsetCurrentMenuItem();
        currentPage = TitlePageType.SPHERES;

        // Without the clear, the score objects would also be faded back in.
        fadeInfo.fadingObjects.Clear();
        fadeInfo.fadeIn = true;
        fadeInfo.fadingObjects.Add(pageLeft.title);
        fadeInfo.fadingObjects.AddRange(pageLeft.menuItems);
        fadeInfo.fadingObjects.AddRange(pageLeft.dividers);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        StartCoroutine(FindObjectOfType<MusicPlayer>().Play(0));

        if(ControllerManager.IsGamepadEnabled())
        {
            GamepadGetFocus();
        }
    }

    /// <summary>
    /// Reference search over menuItems; returns -1 when the object is not a menu item.
    /// </summary>
    int GetMenuIndex(GameObject menuItem)
    {
        for(int i = 0; i < pageLeft.menuItems.Count; i++)
        {
            if(menuItem == pageLeft.menuItems[i])
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Hover highlight for a menu item, size 46 against the normal 40; the sound plays only on the
    /// first change to underline.
    /// </summary>
    public void MenuItemSelected(GameObject menuItem)
    {
        TextMeshProUGUI text = menuItem.GetComponent<TextMeshProUGUI>();

        if(text.fontStyle != FontStyles.Underline)
        {
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER);
        }

        text.fontStyle = FontStyles.Underline;
        text.fontSize = 46;
    }

    public void MenuItemUnselected(GameObject menuItem)
    {
        // The open page's item keeps its highlight, and null is tolerated because previousMenuItem
        // may not be set yet.
        if(currentMenuItem == menuItem || menuItem == null)
        {
            return;
        }

        menuItem.GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Normal;
        menuItem.GetComponent<TextMeshProUGUI>().fontSize = 40;
    }

    /// <summary>
    /// Highlights an item with no sound and records it as current; null is ignored.
    /// </summary>
    void SetMenuItem(GameObject menuItem)
    {
        if(menuItem == null)
        {
            return;
        }

        menuItem.GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Underline;
        menuItem.GetComponent<TextMeshProUGUI>().fontSize = 46;

        currentMenuItem = menuItem;
    }

    /// <summary>
    /// Does nothing when no item is current.
    /// </summary>
    public void UnsetCurrentMenuItem()
    {
        if(currentMenuItem != null)
        {
            currentMenuItem.GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Normal;
            currentMenuItem.GetComponent<TextMeshProUGUI>().fontSize = 40;
            currentMenuItem = null;
        }
    }

    /// <summary>
    /// Picks the action by the item's GameObject name, and a second click on the open item is
    /// ignored. Current is swapped before previous is unselected, so the old item loses its
    /// highlight. For Play and Options, the current page fades out before the new page shows. A
    /// name that matches no branch still becomes current and plays the sound.
    /// </summary>
    public IEnumerator MenuItemClicked(GameObject mainMenuItem)
    {
        // same menu item
        if(mainMenuItem == currentMenuItem)
        {
            yield break;
        }

        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);

        previousMenuItem = currentMenuItem;
        currentMenuItem = mainMenuItem;
        
        MenuItemUnselected(previousMenuItem);

        // play option
        if(mainMenuItem.name == "Play")
        {
            // fade
            FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);

            // fade current page
            HideCurrentPage(fadeInfo);

            // hide current page
            yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

            // show new page
            currentPage = TitlePageType.FILE_SELECTION;
            // Not awaited; the file-selection page runs its own show.
            StartCoroutine(FindObjectOfType<FileSelectionPage>().Show());
        }
        // options option
        else if(mainMenuItem.name == "Options")
        {
            // fade
            FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);

            // fade current page
            HideCurrentPage(fadeInfo);

            // hide current page
            yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

            // show options page
            currentPage = TitlePageType.OPTIONS;
            StartCoroutine(ShowOptionsPage());
        }
        // credits option
        else if(mainMenuItem.name == "Credits")
        {
            // The true argument includes inactive objects in the search.
            CreditsManager creditsManager = FindObjectOfType<CreditsManager>(true);

            // disable pointer from moving while transition
            if(ControllerManager.IsGamepadEnabled())
            {
                FindObjectOfType<ControllerManager>().SetPointerVisible(false);
            }

            // init
            creditsManager.Init();

            // show credits
            yield return StartCoroutine(creditsManager.Scroll());

            // Credits do not replace the page, so the highlight goes back to the item that was
            // current before Credits was clicked.
            UnsetCurrentMenuItem();
            SetMenuItem(previousMenuItem);

            // fade
            FadeInfo fadeInfo = new FadeInfo(false, 1.0f, true);
            fadeInfo.fadingObjects.Add(creditsManager.gameObject);
            fadeInfo.fadingObjects.Add(creditsManager.thanks.gameObject);

            yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

            // enable pointer movement
            if(ControllerManager.IsGamepadEnabled())
            {
                FindObjectOfType<ControllerManager>().SetPointerVisible(true);
            }
        }
        // exit option
        else if(mainMenuItem.name == "Exit")
        {
            // show popup
            Popup popup = FindObjectOfType<Popup>(true);
            popup.gameObject.SetActive(true);

            LocalizableTexts texts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();
            // The two message names match the Exit and ClosePopup methods below, which the popup's
            // OK and Cancel reach on this gameObject.
            popup.Show(new PopupOptions
            {
                title = texts.popupExitGameTitle,
                text = texts.popupExitGameText,
                alignment = TextAlignmentOptions.Center,
                type = PopupType.OK_AND_CANCEL,
                target1 = gameObject,
                message1 = "Exit",
                target2 = gameObject,
                message2 = "ClosePopup"
            });
        }
    }

    /// <summary>
    /// Fades the title screen out fully before the game screen is shown.
    /// </summary>
    public IEnumerator Continue()
    {
        yield return StartCoroutine(Hide());

        screenManager.ShowGameScreen(true);
    }

    /// <summary>
    /// Resets the save state through WadManager.Init, fades out the left page and any open
    /// right-hand page, then shows the game screen.
    /// </summary>
    public IEnumerator NewGame()
    {
        // init WAD
        WadManager wadManager = FindObjectOfType<WadManager>();
        wadManager.Init();
        wadManager.CreateFileName();

        // create fade
        FadeInfo fadeInfo = new FadeInfo(false, 0.5f, true);

        HideLeftPage(fadeInfo);

        // On the spheres page HideCurrentPage is skipped, so the spheres stay visible.
        if(currentPage != TitlePageType.SPHERES)
        {
            HideCurrentPage(fadeInfo);
        }

        // hide
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        screenManager.ShowGameScreen(false);
    }

    void Exit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Cancelling the exit popup restores the highlight that was in place before Exit was clicked.
    /// </summary>
    void ClosePopup()
    {
        UnsetCurrentMenuItem();
        SetMenuItem(previousMenuItem);
    }

    /// <summary>
    /// Only adds objects to fadeInfo or hands it to the open page; the caller runs the fade.
    /// Options are saved before they are hidden. Other enum values do nothing.
    /// </summary>
    public void HideCurrentPage(FadeInfo fadeInfo)
    {
        switch(currentPage)
        {
            case TitlePageType.FILE_SELECTION:
                FindObjectOfType<FileSelectionPage>().Hide(fadeInfo);

                break;

            case TitlePageType.SPHERES:
                HideSpheres(fadeInfo);

                break;

            case TitlePageType.OPTIONS:
                FindObjectOfType<OptionsPage>().Save();
                FindObjectOfType<OptionsPage>().Hide(fadeInfo);

                break;
        }
    }

    /// <summary>
    /// Fades out the left page, the right ornament and the current page together in one fade.
    /// </summary>
    public IEnumerator Hide()
    {
        // fade
        FadeInfo fadeInfo = new FadeInfo(false, 0.5f, true);
        fadeInfo.fadingObjects.Add(pageLeft.title);
        fadeInfo.fadingObjects.Add(pageLeft.ornament);
        fadeInfo.fadingObjects.AddRange(pageLeft.menuItems);
        fadeInfo.fadingObjects.AddRange(pageLeft.dividers);
        fadeInfo.fadingObjects.Add(pageRight.ornament);

        HideCurrentPage(fadeInfo);

        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
    }

    /// <summary>
    /// Adds the left page's objects to the caller's FadeInfo; nothing fades until the caller runs
    /// it.
    /// </summary>
    public void HideLeftPage(FadeInfo fadeInfo = null)
    {
        fadeInfo.fadingObjects.Add(pageLeft.title);
        fadeInfo.fadingObjects.Add(pageLeft.ornament);
        fadeInfo.fadingObjects.AddRange(pageLeft.menuItems);
        fadeInfo.fadingObjects.AddRange(pageLeft.dividers);
    }

    public IEnumerator HideRightPage()
    {
        FadeInfo fadeInfo = new FadeInfo(false, 0.5f, true);
        fadeInfo.fadingObjects.Add(pageRight.ornament);
        fadeInfo.fadingObjects.Add(pageRight.spheres);

        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
    }

    /// <summary>
    /// Adds the spheres only when another page is open, so spheres that are already showing are not
    /// faded again.
    /// </summary>
    public void ShowSpheres(FadeInfo fadeInfo)
    {
        if(currentPage != TitlePageType.SPHERES)
        {
            fadeInfo.fadingObjects.Add(pageRight.spheres);
        }
    }

    public void HideSpheres(FadeInfo fadeInfo)
    {
        fadeInfo.fadingObjects.Add(pageRight.spheres);
    }

    public IEnumerator ShowOptionsPage()
    {
        yield return StartCoroutine(FindObjectOfType<OptionsPage>(true).Show(true));
    }

    /// <summary>
    /// Places the pointer 20 units below the item. When animated, it waits for the pointer to
    /// arrive, then sends Select. Otherwise it jumps, and no Select is sent.
    /// </summary>
    IEnumerator UpdatePointer(bool animate)
    {
        Vector2 pos = selectedUiItem.transform.position - (Vector3.up * 20);

        if(animate)
        {
            // animate to new menu item
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(pos));

            // select it
            selectedUiItem.SendMessage("Select");
        }
        else
        {
            FindObjectOfType<ControllerManager>().MovePointer(pos);
        }
    }

    /// <summary>
    /// Makes this screen ControllerManager.currentTarget so Update handles the stick, and selects
    /// the score page's main-menu text if it is active, otherwise the first menu item.
    /// </summary>
    public void GamepadGetFocus()
    {
        ControllerManager.currentTarget = gameObject;

        FindObjectOfType<ControllerManager>().SetPointerVisible(true);

        if(pageLeft.mainMenu.activeSelf)
        {
            selectedUiItem = pageLeft.mainMenu;
        }
        else
        {
            selectedUiItem = pageLeft.menuItems[0];
        }

        selectedUiItem.SendMessage("Select");

        StartCoroutine(UpdatePointer(false));
    }

    // called from UiItem.OnMove()
    public void GamepadGetFocus(Vector2 direction, GameObject fromUiItem)
    {
        // Focus arrives from another page: the nearest item to fromUiItem is chosen, with the
        // first menu item as fallback.
        ControllerManager.currentTarget = gameObject;

        selectedUiItem = ControllerManager.GetNearestUiItem(direction, fromUiItem, uiItems);

        if(selectedUiItem == null)
        {
            selectedUiItem = pageLeft.menuItems[0];
        }

        StartCoroutine(UpdatePointer(true));
    }

    void GamepadOk()
    {
        selectedUiItem.GetComponent<TextItem>().Click();
    }

    /// <summary>
    /// Reselects the focused item and snaps the pointer to it without animation.
    /// </summary>
    void GamepadRestore()
    {
        selectedUiItem.GetComponent<TextItem>().Select();

        StartCoroutine(UpdatePointer(false));
    }

    /// <summary>
    /// Stick input is handled only when input is enabled, a gamepad is enabled and this screen is
    /// the current target. A centred stick resets the repeat timer, and a held stick can be
    /// throttled by SkipFrame. The direction is normalized, so stick magnitude has no effect.
    /// </summary>
    void Update()
    {
        if(!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            if(ControllerManager.IsGamepadEnabled() && ControllerManager.currentTarget == gameObject)
            {
                Vector2 direction = Gamepad.current.leftStick.value;

                // normalize direction
                direction = direction.normalized;

                // check if we can manage the movement right now (this needs to be outside the next if-else to be able to reset the timer)
                if(direction != Vector2.zero)
                {
                    if(ControllerManager.SkipFrame())
                    {
                        return;
                    }
                }
                else
                {
                    ControllerManager.ResetTimer();
                    return;
                }

                // move pointed around menu items
                GameObject nextUiItem = ControllerManager.GetNearestUiItem(direction, selectedUiItem, uiItems);
                
                // When a neighbour exists, the old item is unselected and the pointer animates to
                // the new one.
                if(nextUiItem != null)
                {
                    selectedUiItem.SendMessage("Unselect");
                    selectedUiItem = nextUiItem;
                    StartCoroutine(UpdatePointer(true));
                }
                // move right; send it to other page
                else if(ControllerManager.IsRightDirection(direction) && selectedUiItem != pageLeft.mainMenu)
                {                    
                    // A rightward push with no neighbour passes focus to an open file-selection or
                    // options page. On the spheres page, or from the main-menu text, nothing
                    // happens.
                    if(currentPage == TitlePageType.FILE_SELECTION)
                    {
                        selectedUiItem.SendMessage("Unselect");

                        FindObjectOfType<FileSelectionPage>().GamepadGetFocus(direction, selectedUiItem);
                    }
                    else if(currentPage == TitlePageType.OPTIONS)
                    {
                        selectedUiItem.SendMessage("Unselect");

                        FindObjectOfType<OptionsPage>().GamepadGetFocus(direction, selectedUiItem);
                    }
                }
            }
        }
    }
}
