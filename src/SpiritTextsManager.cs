/*
 * Drives the spirit list page: a column of spirit names, power icons with tooltips, and a detail
 * sheet for one chosen spirit, all shown and hidden through fade coroutines. Clicking a name
 * stores it in spiritTextClicked and currentNoteText. HideTexts then fades the list and icons out,
 * and ShowSheet fills the sheet and fades it in. ClickReturn fades the sheet out and runs
 * ShowTexts to bring the list back. Gamepad support keeps one selectedUiItem, moves a shared
 * pointer to it, and hands focus to neighbouring pages when the stick finds no item here. Init
 * must run before any tooltip call, since it caches the tooltip parts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;

public class SpiritTextsManager : MonoBehaviour {
    /// <summary>
    /// Indexed by spirit id: texts[i] shows db.spirits[i], and ShowSheet finds the spirit by the
    /// position of the clicked text in this array.
    /// </summary>
    public TextMeshProUGUI[] texts;
    public GameObject[] dividers;
    public GameObject returnButton;
    public TextMeshProUGUI title;
    public TextMeshProUGUI spiritName;
    public TextMeshProUGUI seal;
    public TextMeshProUGUI planet;
    public TextMeshProUGUI tower;
    public TextMeshProUGUI power;
    public TextMeshProUGUI note;
    public GameObject sealImage;
    public GameObject sealText;
    /// <summary>
    /// Seal sprites indexed by spiritData.index; seals[6] is shown in place of the real seal when
    /// unknownData is 1 and the evocation paragraph is unseen.
    /// </summary>
    public Sprite[] seals;
    public Sprite[] simplifiedChineseSeals;
    public Sprite[] traditionalChineseSeals;
    /// <summary>
    /// Icon i stands for power i, since ShowToolTip reads powers[i]; ShowTexts only treats the
    /// first four as power icons.
    /// </summary>
    public Icon[] icons;
    public GameObject toolTip;
    public GameObject mouseIcons;
    public GameObject gamepadIcons;
    /// <summary>
    /// Filled by Init from the first three children of toolTip; the text is the first child of the
    /// middle part.
    /// </summary>
    [HideInInspector] public RectTransform toolTipLeftSide;
    [HideInInspector] public RectTransform toolTipMiddle;
    [HideInInspector] public RectTransform toolTipRightSide;
    [HideInInspector] public TextMeshProUGUI toolTipText;

    /// <summary>
    /// The name whose sheet is open or was last opened; GamepadGetFocus treats null as no sheet
    /// chosen yet and falls back to the first active name.
    /// </summary>
    GameObject currentNoteText;
    /// <summary>
    /// Set when a name is clicked so UnselectNoteText leaves its bold style alone while the list
    /// fades out; cleared by ShowTexts and Reset.
    /// </summary>
    GameObject spiritTextClicked;
    /// <summary>
    /// The item the gamepad pointer rests on; it receives Select, Unselect and Click by message
    /// name.
    /// </summary>
    GameObject selectedUiItem;
    /// <summary>
    /// Candidates passed to ControllerManager.GetNearestUiItem when the stick moves focus.
    /// </summary>
    public List<GameObject> uiItems;

    /// <summary>
    /// Localizes the first prompt label of whichever input scheme is active at call time, then
    /// caches the tooltip parts. Passing true to GetComponentsInChildren also finds labels under
    /// inactive objects.
    /// </summary>
    public void Init() {
        LocalizableTexts localizableTexts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();
        TextMeshProUGUI[] iconTexts;
        if (ControllerManager.IsGamepadEnabled()) {
            iconTexts = gamepadIcons.GetComponentsInChildren<TextMeshProUGUI>(true);
        } else {
            iconTexts = mouseIcons.GetComponentsInChildren<TextMeshProUGUI>(true);
        }
        iconTexts[0].text = localizableTexts.miscellaneous[1];
        iconTexts[0].font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
        toolTipLeftSide = toolTip.transform.GetChild(0).GetComponent<RectTransform>();
        toolTipMiddle = toolTip.transform.GetChild(1).GetComponent<RectTransform>();
        toolTipRightSide = toolTip.transform.GetChild(2).GetComponent<RectTransform>();
        toolTipText = toolTipMiddle.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// Sets the flag on every icon together; GamepadUse reads icons[0] alone as the drag state.
    /// </summary>
    public void SetDraggable(bool draggable) {
        for (int i = 0; i < icons.Length; i++) {
            icons[i].GetComponent<DraggablePower>().dragEnabled = draggable;
        }
    }

    /// <summary>
    /// The title belongs only to the sheet, so its active state stands for the whole sheet being
    /// up.
    /// </summary>
    public bool IsShowingSheet() {
        return title.gameObject.activeSelf;
    }

    /// <summary>
    /// Shows the container for the current input scheme, with its first child on and its second
    /// off.
    /// </summary>
    public void ShowInputPrompt(Icon icon) {
        if (ControllerManager.IsGamepadEnabled()) {
            gamepadIcons.SetActive(true);
            gamepadIcons.transform.GetChild(0).gameObject.SetActive(true);
            gamepadIcons.transform.GetChild(1).gameObject.SetActive(false);
        } else {
            mouseIcons.SetActive(true);
            mouseIcons.transform.GetChild(0).gameObject.SetActive(true);
            mouseIcons.transform.GetChild(1).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides both containers whatever the scheme, so a scheme change between show and hide still
    /// leaves no prompt visible.
    /// </summary>
    public void HideInputPrompt() {
        mouseIcons.SetActive(false);
        gamepadIcons.SetActive(false);
    }

    /// <summary>
    /// Writes each owned spirit's name and resizes its RectTransform to the text's preferred size,
    /// so the label's rect fits its text. Spirit 5 reads ??? until its own evocation paragraph has
    /// been shown. For example, with spirit 5 owned and its paragraph unseen, texts[5] reads ???
    /// while the others show their names.
    /// </summary>
    public void Refresh() {
        DB db = FindObjectOfType<DB>();
        PlayerState playerState = FindObjectOfType<PlayerState>();

        for (int i = 0; i < db.spirits.Length; i++) {
            if (playerState.HasSpirit(i)) {
                texts[i].text = i == 5 && !FindObjectOfType<GameScreen>().IsParagraphShown(db.spirits[5].evocationParagraph) ? "???" : db.spirits[i].name;
                texts[i].font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.MENU_ITEM);
                texts[i].GetComponent<RectTransform>().sizeDelta = new Vector2(texts[i].preferredWidth, texts[i].preferredHeight);
            } else {
                // Unowned spirits are deactivated, which also keeps them out of HideTexts and
                // gamepad focus, since both check activeSelf.
                texts[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Turns off the root and each part, then the input prompts; ShowToolTip refuses to run while
    /// the root is active, so this is what lets the next tooltip appear.
    /// </summary>
    public void HideToolTip() {
        toolTip.SetActive(false);
        toolTipLeftSide.gameObject.SetActive(false);
        toolTipMiddle.gameObject.SetActive(false);
        toolTipRightSide.gameObject.SetActive(false);
        toolTipText.gameObject.SetActive(false);
        HideInputPrompt();
    }

    /// <summary>
    /// Reference search through icons; returns -1 when the icon is not in the array.
    /// </summary>
    public int GetIconIndex(Icon icon) {
        for (int i = 0; i < icons.Length; i++) {
            if (icon == icons[i]) {
                return i;
            }
        }
        return -1;
    }

    public void ShowToolTip(Icon icon) {
        if (toolTip.activeSelf) {
            // If a tooltip is already showing it means an animation has not finished yet.
            // We want the user to read the tooltips carefully so we make sure all animations finish before showing the new tooltip.
            return;
        }
        int i = GetIconIndex(icon);
        // Placed 2 world units above the icon.
        toolTip.transform.position = icon.transform.position + Vector3.up * 2f;
        toolTip.SetActive(true);
        toolTipLeftSide.gameObject.SetActive(true);
        toolTipMiddle.gameObject.SetActive(true);
        toolTipRightSide.gameObject.SetActive(true);
        toolTipText.gameObject.SetActive(true);
        // Icon i stands for power i, so the name is read by power id.
        toolTipText.text = FindObjectOfType<DB>().powers[i].name;
        toolTipText.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
        // The middle piece takes the text's preferred width. The right cap is then moved to the
        // middle width plus twice its own width along x, keeping its y. With a 100-wide text and a
        // 10-wide cap, the right side sits at x = 120 in anchored space.
        Vector2 middleSize = toolTipMiddle.sizeDelta;
        toolTipMiddle.sizeDelta = new Vector2(toolTipText.preferredWidth, middleSize.y);
        Vector2 rightPosition = toolTipRightSide.anchoredPosition;
        toolTipRightSide.anchoredPosition = new Vector3(toolTipMiddle.sizeDelta.x + toolTipRightSide.sizeDelta.x * 2f, rightPosition.y, 0f);
        ShowInputPrompt(icon);
    }

    // Will show fewer icons if called from GoBack().
    public IEnumerator ShowTexts(bool showAll = true) {
        // The field is cleared before the call, because UnselectNoteText skips the clicked name;
        // this way the previously clicked name is also reset to normal style.
        if (spiritTextClicked != null) {
            GameObject tempSpiritText = spiritTextClicked;
            spiritTextClicked = null;
            UnselectNoteText(tempSpiritText);
        }

        // Puts every name back to normal weight at size 30 before the list fades back in.
        for (int i = 0; i < texts.Length; i++) {
            UnselectNoteText(texts[i].gameObject);
        }

        DB db = FindObjectOfType<DB>();
        PlayerState playerState = FindObjectOfType<PlayerState>();

        // The constructor flag is true for the showing fades here and in ShowSheet, and false for
        // the hiding ones.
        FadeInfo fadeInfo = new FadeInfo(true);

        for (int i = 0; i < db.spirits.Length; i++) {
            if (playerState.HasSpirit(i)) {
                fadeInfo.fadingObjects.Add(texts[i].gameObject);
                // Only power text and tooltips need to be faded and can be faded.
                // Other icons are unrelated to texts and may not be able to be faded.
                if (i < 4 && playerState.HasPower(i)) {
                    // If showAll == false then this is from GoBack().
                    // GoBack() will move the most recent icon while hiding other icons, which will also hide the tooltip at the end.
                    if (showAll || playerState.powers[playerState.powers.Count - 1] != db.powers[i]) {
                        // Example: with showAll false and the player's last power equal to
                        // db.powers[2], icon 2 is left out, while icons 0, 1 and 3 fade in if
                        // owned.
                        fadeInfo.fadingObjects.Add(icons[i].gameObject);
                    }
                }
            }
        }
        // Dividers always fade in, whatever spirits are owned.
        fadeInfo.fadingObjects.AddRange(dividers);

        fadeInfo.duration = 0.25f;
        // Focus is taken only after the fade coroutine finishes.
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        if (ControllerManager.IsGamepadEnabled() & showAll) {
            // If showAll == false then this is from GoBack().
            // GoBack() will use the gamepad to select an icon.
            GamepadGetFocus();
        }
    }

    /// <summary>
    /// Plays the hover sound only on the change to bold, so a repeated Select on a bold name stays
    /// silent. Bold at size 36 marks hover; normal at 30 is the resting style.
    /// </summary>
    public void SelectNoteText(GameObject noteText) {
        if (noteText.GetComponent<TextMeshProUGUI>().fontStyle != FontStyles.Bold) {
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER);
        }
        noteText.GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
        noteText.GetComponent<TextMeshProUGUI>().fontSize = 36f;
    }

    /// <summary>
    /// The clicked name is skipped because spiritTextClicked matches it, so it stays bold while the
    /// list fades out.
    /// </summary>
    public void UnselectNoteText(GameObject noteText) {
        if (spiritTextClicked != noteText) {
            noteText.GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Normal;
            noteText.GetComponent<TextMeshProUGUI>().fontSize = 30f;
        }
    }

    /// <summary>
    /// Both fields are set before HideTexts starts, since HideTexts and ShowSheet read
    /// currentNoteText to find the spirit.
    /// </summary>
    public void ClickNoteText(GameObject noteText) {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);
        spiritTextClicked = noteText;
        currentNoteText = noteText;
        StartCoroutine(HideTexts());
    }

    /// <summary>
    /// Fades out only what is active, resets the clicked name to normal style once hidden, then
    /// starts ShowSheet without waiting for it.
    /// </summary>
    IEnumerator HideTexts() {
        FadeInfo fadeInfo = new FadeInfo(false);
        for (int i = 0; i < texts.Length; i++) {
            if (texts[i].gameObject.activeSelf) {
                fadeInfo.fadingObjects.Add(texts[i].gameObject);
            }
        }
        for (int i = 0; i < icons.Length; i++) {
            if (icons[i].gameObject.activeSelf) {
                fadeInfo.fadingObjects.Add(icons[i].gameObject);
            }
        }
        fadeInfo.fadingObjects.AddRange(dividers);

        fadeInfo.duration = 0.25f;
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        currentNoteText.GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Normal;
        currentNoteText.GetComponent<TextMeshProUGUI>().fontSize = 30f;
        StartCoroutine(ShowSheet());
    }

    /// <summary>
    /// Finds the spirit by matching currentNoteText against texts, so texts[i] must be spirit i in
    /// DB.
    /// </summary>
    public IEnumerator ShowSheet() {
        PlayerState playerState = FindObjectOfType<PlayerState>();
        int tempSpiritIndex = -1;

        for (int i = 0; i < texts.Length; i++) {
            if (currentNoteText.GetComponent<TextMeshProUGUI>() == texts[i]) {
                tempSpiritIndex = i;
                break;
            }
        }

        LocalizableTexts localizableTexts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();
        SpiritData spiritData = FindObjectOfType<DB>().spirits[tempSpiritIndex];
        TMP_FontAsset localizableFont = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);

        // Once the spirit's evocation paragraph has been shown, no field on the sheet is masked.
        bool parapraphShown = FindObjectOfType<GameScreen>().IsParagraphShown(spiritData.evocationParagraph);
        
        // Each label is the localized heading in bold followed by the value; spiritSheet[0] to [5]
        // give the headings for title, name, seal, planet, tower and power in that order.
        title.text = "<b>" + localizableTexts.spiritSheet[0] + ":</b> " + spiritData.title;
        title.font = localizableFont;
        // If unknownData is 0 and evocation sheet is not displayed.
        spiritName.text = "<b>" + localizableTexts.spiritSheet[1] + ":</b> " + ((spiritData.unknownData == 0 && !parapraphShown) ? "???" : spiritData.name);
        spiritName.font = localizableFont;
        seal.text = localizableTexts.spiritSheet[2];
        seal.font = localizableFont;
        // unknownData picks the one field masked while the paragraph is unseen: 0 the name, 1 the
        // seal image, 2 the planet, 3 the tower. Title and power are never masked. For example,
        // unknownData 2 shows ??? for the planet only.
        planet.text = "<b>" + localizableTexts.spiritSheet[3] + ":</b> " + ((spiritData.unknownData == 2 && !parapraphShown) ? "???" : spiritData.planet);
        planet.font = localizableFont;
        tower.text = "<b>" + localizableTexts.spiritSheet[4] + ":</b> " + ((spiritData.unknownData == 3 && !parapraphShown) ? "???" : spiritData.tower);
        tower.font = localizableFont;
        power.text = "<b>" + localizableTexts.spiritSheet[5] + ":</b> " + spiritData.power;
        power.font = localizableFont;
        note.text = spiritData.note;
        note.font = localizableFont;
        note.lineSpacing = FindObjectOfType<LocalizableTextsManager>().GetLineSpacing();
        
        // The seal sprite array follows the language setting: each of the two Chinese variants has
        // its own array, and any other language uses seals, all indexed by spiritData.index.
        if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.SIMPLIFIED_CHINESE) {
            // If unknownData is 1 and evocation sheet is not displayed.
            sealImage.GetComponent<Image>().sprite = (spiritData.unknownData == 1 && !parapraphShown) ? seals[6] : simplifiedChineseSeals[spiritData.index];
        } else if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.TRADITIONAL_CHINESE) {
            sealImage.GetComponent<Image>().sprite = (spiritData.unknownData == 1 && !parapraphShown) ? seals[6] : traditionalChineseSeals[spiritData.index];
        } else {
            sealImage.GetComponent<Image>().sprite = (spiritData.unknownData == 1 && !parapraphShown) ? seals[6] : seals[spiritData.index];
        }

        FadeInfo fadeInfo = new FadeInfo(true);

        fadeInfo.duration = 0.25f;
        fadeInfo.fadingObjects.Add(title.gameObject);
        fadeInfo.fadingObjects.Add(spiritName.gameObject);
        fadeInfo.fadingObjects.Add(seal.gameObject);
        fadeInfo.fadingObjects.Add(planet.gameObject);
        fadeInfo.fadingObjects.Add(tower.gameObject);
        fadeInfo.fadingObjects.Add(power.gameObject);
        fadeInfo.fadingObjects.Add(note.gameObject);
        fadeInfo.fadingObjects.Add(sealImage);
        fadeInfo.fadingObjects.Add(returnButton);
        // sealText fades in only when the seal is masked, so it appears alongside the placeholder
        // seal image.
        if (spiritData.unknownData == 1 && !FindObjectOfType<GameScreen>().IsParagraphShown(spiritData.evocationParagraph)) {
            fadeInfo.fadingObjects.Add(sealText.gameObject);
        }

        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        // With no item given, GamepadGetFocus picks the return button while the title is active.
        if (ControllerManager.IsGamepadEnabled()) {
        GamepadGetFocus();
        }
    }

    /// <summary>
    /// Only adds the sheet parts to the caller's fadeInfo and starts nothing; the caller sets the
    /// duration and runs the fade. sealText is added only if active, matching its conditional
    /// fade-in.
    /// </summary>
    public void HideSheet(FadeInfo fadeInfo) {
        fadeInfo.fadingObjects.Add(title.gameObject);
        fadeInfo.fadingObjects.Add(spiritName.gameObject);
        fadeInfo.fadingObjects.Add(seal.gameObject);
        fadeInfo.fadingObjects.Add(planet.gameObject);
        fadeInfo.fadingObjects.Add(tower.gameObject);
        fadeInfo.fadingObjects.Add(power.gameObject);
        fadeInfo.fadingObjects.Add(note.gameObject);
        fadeInfo.fadingObjects.Add(sealImage);
        fadeInfo.fadingObjects.Add(returnButton);
        if (sealText.gameObject.activeSelf) {
            fadeInfo.fadingObjects.Add(sealText);
        }
    }

    /// <summary>
    /// Waits for the sheet fade-out to finish before starting ShowTexts, so the two fades do not
    /// overlap.
    /// </summary>
    public IEnumerator ClickReturn() {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_CLOSE);
        FadeInfo fadeInfo = new FadeInfo(false);

        HideSheet(fadeInfo);
        
        fadeInfo.duration = 0.25f;
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        StartCoroutine(ShowTexts());
    }

    /// <summary>
    /// Clears the clicked name so UnselectNoteText stops exempting it; currentNoteText keeps its
    /// value.
    /// </summary>
    public void Reset() {
        spiritTextClicked = null;
    }

    /// <summary>
    /// Offsets the target by item kind: 10 units below a TextItem, or 20 right and 20 down from the
    /// return button or an icon. Any other item leaves the target at the origin.
    /// </summary>
    public IEnumerator UpdatePointer(bool animate) {
        Vector2 target = Vector2.zero;
        if (selectedUiItem.GetComponent<TextItem>() != null) {
            target = selectedUiItem.transform.position + new Vector3(0f, -10f, 0f);
        } else if (selectedUiItem == returnButton) {
            target = selectedUiItem.transform.position + new Vector3(20f, -20f, 0f);
        } else if (selectedUiItem.GetComponent<Icon>() != null) {
            target = selectedUiItem.transform.position + new Vector3(20f, -20f, 0f);
        }
        if (animate) {
            // If no animation then don't call Select() because it resets all textRects.
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(target));
            // With animation, Select is sent only after the pointer has arrived.
            selectedUiItem.SendMessage("Select");
        } else {
            FindObjectOfType<ControllerManager>().MovePointer(target);
        }
    }

    /// <summary>
    /// Ignored while the paragraph highlight is active or when the selected item is a draggable
    /// icon; icons are handled by GamepadUse instead.
    /// </summary>
    void GamepadOk() {
        if (FindObjectOfType<GameScreen>().paragraphHighlight.activeSelf || selectedUiItem.GetComponent<DraggablePower>() != null) {
            return;
        }
        FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        selectedUiItem.SendMessage("Click");
    }

    /// <summary>
    /// Acts only while the return button is active; it unselects the current item, then sends Click
    /// to the return button.
    /// </summary>
    void GamepadCancel() {
        if (returnButton.activeSelf) {
            selectedUiItem.SendMessage("Unselect");
            returnButton.SendMessage("Click");
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
    }

    /// <summary>
    /// The flag on icons[0] stands for all icons, since SetDraggable sets them together.
    /// </summary>
    void GamepadUse() {
        if (icons[0].GetComponent<DraggablePower>().dragEnabled && selectedUiItem.GetComponent<DraggablePower>() != null) {
            // If dragging is disabled then don't do anything since clicking will lead to beginning of the game.
            FindObjectOfType<ControllerManager>().SetGrabPointer();
            selectedUiItem.GetComponent<DraggablePower>().Use();
        }
    }

    /// <summary>
    /// Ends the drag only while the paragraph highlight is active, then restores the hand pointer
    /// and hides it.
    /// </summary>
    void GamepadReleaseIcon() {
        if (FindObjectOfType<GameScreen>().paragraphHighlight.activeSelf) {
            FindObjectOfType<ControllerManager>().SetHandPointer();
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
            selectedUiItem.GetComponent<DraggablePower>().DragEnd();
        }
    }

    /// <summary>
    /// Claims gamepad input for this page and picks a target in priority order: the given item, the
    /// return button when the sheet shows, the first active name when no name was ever chosen, else
    /// the last chosen name.
    /// </summary>
    public void GamepadGetFocus(GameObject itemWithFocus = null, bool animate = false) {
        ControllerManager.currentTarget = gameObject;
        FindObjectOfType<ControllerManager>().SetPointerVisible(true);
        if (itemWithFocus != null) {
            selectedUiItem = itemWithFocus;
        } else if (IsShowingSheet()) {
            selectedUiItem = returnButton;
        } else if (currentNoteText == null) {
            // currentNoteText == null means sheet is not displayed.
            for (int i = 0; i < texts.Length; i++) {
                if (texts[i].gameObject.activeSelf) {
                    selectedUiItem = texts[i].gameObject;
                    break;
                }
            }
        } else {
            selectedUiItem = currentNoteText;
        }
        if (animate) {
            // If no animation then don't call Select() because it resets all textRects.
            StartCoroutine(UpdatePointer(true));
        } else {
            // Without animation, Select is sent first and the pointer jumps straight to the item.
            selectedUiItem.SendMessage("Select");
            StartCoroutine(UpdatePointer(false));
        }
    }

    // Move the pointer to the current position, for changing OS resolution and controller setting.
    void GamepadRestore() {
        StartCoroutine(UpdatePointer(false));
    }

    /// <summary>
    /// Entry point for focus arriving from another page. It picks the nearest item here in the
    /// stick direction from that page's item, and falls back to the default choice when none lies
    /// that way.
    /// </summary>
    public void GamepadGetFocus(Vector2 direction, GameObject fromUiItem) {
        ControllerManager.currentTarget = gameObject;
        GameObject nearestUiItem = ControllerManager.GetNearestUiItem(direction, fromUiItem, uiItems);
        if (nearestUiItem != null) {
            selectedUiItem = nearestUiItem;
            StartCoroutine(UpdatePointer(true));
        } else {
            // If there is no other option go to the first option.
            GamepadGetFocus();
        }
    }

    /// <summary>
    /// Polls the left stick only when input is enabled, the gamepad is active and this page holds
    /// focus. A centred stick resets the repeat timer, and a held stick acts only on frames where
    /// SkipFrame returns false.
    /// </summary>
    void Update() {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(FindObjectOfType<GameScreen>().paragraphHighlight.activeSelf)) {
            if (ControllerManager.IsGamepadEnabled() && ControllerManager.currentTarget == gameObject) {
                Vector2 direction = Gamepad.current.leftStick.value.normalized;
                if (direction != Vector2.zero) {
                    if (ControllerManager.SkipFrame()) {
                        return;
                    }
                } else {
                    ControllerManager.ResetTimer();
                    return;
                }

                if (FindObjectOfType<GameScreen>().paragraphHighlight.activeSelf) {
                    // It's possible that both the gamepad and the mouse are being used.
                    // The pointer will be hidden so we want it to appear when we move the left stick, to the left direction.
                    // We don't want the pointer jumping between the two icons so we always put it to the left icon.
                    if (ControllerManager.IsLeftDirection(direction)) {
                        FindObjectOfType<GameScreen>().paragraphHighlight.transform.GetChild(0).gameObject.SetActive(true);
                        StartCoroutine(FindObjectOfType<ControllerManager>().AnimateIcon(selectedUiItem, new Vector3(680f, 540f, 0f)));
                    }
                    return;
                }
                // The nearest item on this page in the stick direction wins. If there is none, up
                // or down hands focus to the right page, and left hands it to the left page only
                // when that page asks for it; right does nothing.
                GameObject nearestUiItem = ControllerManager.GetNearestUiItem(direction, selectedUiItem, uiItems);
                if (nearestUiItem != null) {
                    selectedUiItem.SendMessage("Unselect");
                    selectedUiItem = nearestUiItem;
                    StartCoroutine(UpdatePointer(true));
                } else if (ControllerManager.IsUpDirection(direction) || ControllerManager.IsDownDirection(direction)) {
                    // Give focus to the icons.
                    selectedUiItem.SendMessage("Unselect");
                    FindObjectOfType<GameScreenPageRight>().GamepadGetFocus(direction, selectedUiItem);
                } else if (ControllerManager.IsLeftDirection(direction) && FindObjectOfType<GameScreenPageLeft>().GamepadNeedFocus()) {
                    selectedUiItem.SendMessage("Unselect");
                    FindObjectOfType<GameScreenPageLeft>().GamepadGetFocus(direction, selectedUiItem);
                }
            }
        }
    }

    /// <summary>
    /// Unselects only when the matching selector on the left page is active, but the left page
    /// switches in either case.
    /// </summary>
    public void GamepadSwitchPageRight() {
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

    /// <summary>
    /// Unselects first, since focus moves to the right page's button handling.
    /// </summary>
    void GamepadPageButtonRight() {
        selectedUiItem.SendMessage("Unselect");
        FindObjectOfType<GameScreenPageRight>().GamepadPageButtonRight();
    }

    void GamepadPageButtonLeft() {
        selectedUiItem.SendMessage("Unselect");
        FindObjectOfType<GameScreenPageRight>().GamepadPageButtonLeft();
    }

    /// <summary>
    /// selectedUiItem is null if this page never took focus, hence the check before unselecting.
    /// </summary>
    void OpenMenu() {
        if (selectedUiItem != null) {
            // In case this was from GoBack().
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
        StartCoroutine(FindObjectOfType<GameScreen>().ShowOptions());
    }
}
