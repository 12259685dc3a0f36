/// <summary>
/// Handles an ingredient or occult-power icon that can be hovered, inspected, picked up and dropped
/// into blend slots. Hovering moves a shared outline onto the icon, and Update shows a tooltip
/// after 0.75 s. A right click opens a popup with the icon's name and description. A left press
/// lifts the icon under the blend highlight at 1.25 scale. While the icon is dragged, OnDrag
/// previews a ghost on a nearby slot: slots 1 and 2 for ingredient icons, slot 0 for the rest.
/// DragEnd places the icon in the slot whose ghost is active and displaces any icon already there.
/// If no ghost is active, DragEnd starts a 0.25 s fade-out in Update that sends the icon home and
/// then fades it back in, records it for the options page or deactivates it. While that fade-out
/// runs, animationType blocks Select and Unselect.
/// </summary>
public class DraggableIngredient : UnityEngine.MonoBehaviour, UnityEngine.EventSystems.IDragHandler
{
    public UnityEngine.GameObject outline;

    [UnityEngine.HideInInspector]
    public bool dragEnabled;

    /// <summary>
    /// This is the icon's home parent, captured in Awake. ResetIcon returns the icon here, and the
    /// tooltip only counts while the icon is still under it.
    /// </summary>
    private UnityEngine.Transform parent;

    /// <summary>
    /// The held icon is reparented under this object; while it is active, hover sounds are skipped.
    /// </summary>
    private UnityEngine.GameObject blendHighlight;

    private AnimationType animationType;

    private UnityEngine.Vector3 pressedPosition;

    /// <summary>
    /// DragBegin sets this and DragEnd clears it. Unpressed only sends the icon home when this is
    /// false, so a plain click puts the icon back.
    /// </summary>
    private bool dragging;

    private float toolTipTimer;

    /// <summary>
    /// Seconds the pointer must hover before the tooltip appears.
    /// </summary>
    private float toolTipMouseOverTime = 0.75f;

    private bool toolTip;

    /// <summary>
    /// Time and duration track progress of the fade-out; Update fixes duration at 0.25 s.
    /// </summary>
    private float time;

    private float duration;

    private enum AnimationType
    {
        NONE,
        SHRINK,
        FADE_OUT,
        SHAKE
    }

    private void Awake()
    {
        parent = transform.parent;
        blendHighlight = UnityEngine.Object.FindObjectOfType<GameScreen>().blendHighlight;
    }

    private void HideToolTip()
    {
        toolTip = false;
        toolTipTimer = 0f;
        UnityEngine.Object.FindObjectOfType<IngredientIconsManager>().HideToolTip();
    }

    public void Select()
    {
        // Hover is ignored during a fade-out so the outline never reappears on a vanishing icon.
        if (animationType == AnimationType.NONE)
        {
            if (!blendHighlight.activeSelf)
            {
                UnityEngine.Object.FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER_BUTTON);
            }
            toolTip = true;
            toolTipTimer = 0f;
            // One outline object is shared by all icons. SetParent keeps the world transform by
            // default, so the local scale and position are reset afterwards.
            outline.transform.SetParent(transform);
            outline.transform.localScale = UnityEngine.Vector3.one;
            outline.transform.localPosition = UnityEngine.Vector3.zero;
            outline.SetActive(value: true);
        }
    }

    public void Unselect()
    {
        if (animationType == AnimationType.NONE)
        {
            HideToolTip();
            outline.SetActive(value: false);
        }
    }

    public void Watch()
    {
        HideToolTip();
        PlayerState playerState = UnityEngine.Object.FindObjectOfType<PlayerState>();
        int ingredientIndex = UnityEngine.Object.FindObjectOfType<IngredientIconsManager>().GetIngredientIndex(GetComponent<Icon>());
        string title;
        string description;
        // GetIngredientIndex returns -1 for an icon that is not an ingredient, so the icon is
        // looked up as an occult power instead.
        if (ingredientIndex != -1)
        {
            title = playerState.ingredients[ingredientIndex].name;
            description = playerState.ingredients[ingredientIndex].description;
        }
        else
        {
            ingredientIndex = UnityEngine.Object.FindObjectOfType<IngredientIconsManager>().GetOccultPowerIndex(GetComponent<Icon>());
            title = playerState.occultPowers[ingredientIndex].name;
            description = playerState.occultPowers[ingredientIndex].description;
        }
        // includeInactive lets a hidden popup be found, and it is activated before Show.
        Popup popup = UnityEngine.Object.FindObjectOfType<Popup>(includeInactive: true);
        popup.gameObject.SetActive(value: true);
        popup.Show(new PopupOptions
        {
            title = title,
            text = description,
            alignment = TMPro.TextAlignmentOptions.Center,
            type = PopupType.OK,
            target1 = null,
            target2 = null
        });
    }

    public void Use()
    {
        UnityEngine.Object.FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.ICON_PICK_UP);
        HideToolTip();
        // The held icon is enlarged and moved under the highlight. ShowOutline gets true for icons
        // that are not ingredients.
        transform.localScale = 1.25f * UnityEngine.Vector3.one;
        transform.SetParent(blendHighlight.transform);
        blendHighlight.SetActive(value: true);
        UnityEngine.Object.FindObjectOfType<BlendsManager>().ShowOutline(!UnityEngine.Object.FindObjectOfType<IngredientIconsManager>().IsIngredientIcon(GetComponent<Icon>()));
    }

    public void Pressed()
    {
        // GetMouseButtonDown is true only on the frame of the left press, while the right button
        // is read as held.
        if (dragEnabled && UnityEngine.Input.GetMouseButtonDown(0))
        {
            Use();
        }
        else if (UnityEngine.Input.GetMouseButton(1))
        {
            Watch();
        }
    }

    private void HideParagraphHighlight()
    {
        blendHighlight.SetActive(value: false);
    }

    public void Unpressed()
    {
        // A left release with no drag in progress puts the icon back in its home parent and clears
        // the highlight and outlines.
        if (dragEnabled && UnityEngine.Input.GetMouseButtonUp(0) && !dragging)
        {
            transform.localScale = UnityEngine.Vector3.one;
            transform.SetParent(parent);
            HideParagraphHighlight();
            UnityEngine.Object.FindObjectOfType<BlendsManager>().HideOutlines();
        }
    }

    public void DragBegin()
    {
        if (dragEnabled && UnityEngine.Input.GetMouseButton(0))
        {
            HideToolTip();
            dragging = true;
        }
    }

    public void DragEnd()
    {
        // The drop goes ahead on a left release, or at any time while a gamepad is enabled.
        if (!dragEnabled || (!UnityEngine.Input.GetMouseButtonUp(0) && !ControllerManager.IsGamepadEnabled()))
        {
            return;
        }
        UnityEngine.Object.FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.ICON_RELEASE);
        dragging = false;
        time = 0f;
        BlendsManager blendsManager = UnityEngine.Object.FindObjectOfType<BlendsManager>();
        blendsManager.HideOutlines();
        // The first slot with an active ghost is the drop target.
        for (int i = 0; i < blendsManager.ghosts.Length; i++)
        {
            if (!blendsManager.ghosts[i].activeSelf)
            {
                continue;
            }
            Icon slotIcon = blendsManager.slots[i].GetComponentInChildren<Icon>(includeInactive: true);
            // An icon already in the target slot is displaced: on the ingredients page it goes
            // back to IngredientIconsManager.Show, and on other pages it is reset to its home
            // parent.
            if (slotIcon != null)
            {
                if (UnityEngine.Object.FindObjectOfType<GameScreen>().CurrentPage() == PageType.INGREDIENTS)
                {
                    UnityEngine.Object.FindObjectOfType<IngredientIconsManager>().Show(slotIcon);
                }
                else
                {
                    slotIcon.GetComponent<DraggableIngredient>().ResetIcon();
                }
            }
            GetComponent<UnityEngine.RectTransform>().SetParent(blendsManager.slots[i].GetComponent<UnityEngine.RectTransform>());
            // As the first sibling, the icon renders behind the slot's other children.
            GetComponent<UnityEngine.RectTransform>().SetAsFirstSibling();
            GetComponent<UnityEngine.RectTransform>().localPosition = UnityEngine.Vector3.zero;
            GetComponent<UnityEngine.RectTransform>().localScale = UnityEngine.Vector3.one;
            blendsManager.HideGhost(i);
            HideParagraphHighlight();
            if (!blendsManager.resetButton.activeSelf)
            {
                blendsManager.ShowResetButton();
            }
            // The OK button appears when three ingredients are placed and hides again when the
            // count is two.
            if (blendsManager.NumIngredients() == 3 && !blendsManager.okButton.activeSelf)
            {
                blendsManager.ShowOkButton();
            }
            else if (blendsManager.NumIngredients() == 2 && blendsManager.okButton.activeSelf)
            {
                blendsManager.HideOkButton();
            }
            if (ControllerManager.IsGamepadEnabled())
            {
                UnityEngine.Object.FindObjectOfType<BlendsManager>().GamepadGetFocus(gameObject, animate: false);
            }
            return;
        }
        // No ghost was active, so this is a missed drop: the buttons are updated to the current
        // count and the fade-out starts.
        if (blendsManager.NumIngredients() == 0)
        {
            blendsManager.HideResetButton();
        }
        if (blendsManager.okButton.activeSelf && blendsManager.NumIngredients() < 3)
        {
            blendsManager.HideOkButton();
        }
        outline.SetActive(value: false);
        animationType = AnimationType.FADE_OUT;
    }

    public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (!dragEnabled || !UnityEngine.Input.GetMouseButton(0))
        {
            return;
        }
        transform.localScale = 1.25f * UnityEngine.Vector3.one;
        transform.position = eventData.position;
        BlendsManager blendsManager = UnityEngine.Object.FindObjectOfType<BlendsManager>();
        float closestDistance = float.PositiveInfinity;
        int closestSlot = -1;
        if (UnityEngine.Object.FindObjectOfType<IngredientIconsManager>(includeInactive: true).IsIngredientIcon(GetComponent<Icon>()))
        {
            // Positions are divided by the screen size so that 0.05 is a fraction of the screen;
            // on 1920x1080, a purely horizontal gap of 0.05 is 96 px.
            UnityEngine.Vector2 iconPosition = new UnityEngine.Vector2(GetComponent<UnityEngine.RectTransform>().position.x / UnityEngine.Screen.width, GetComponent<UnityEngine.RectTransform>().position.y / UnityEngine.Screen.height);
            // Ingredient icons only target slots 1 and 2.
            for (int i = 1; i < 3; i++)
            {
                UnityEngine.Vector2 slotPosition = new UnityEngine.Vector2(blendsManager.slots[i].GetComponent<UnityEngine.RectTransform>().position.x / UnityEngine.Screen.width, blendsManager.slots[i].GetComponent<UnityEngine.RectTransform>().position.y / UnityEngine.Screen.height);
                float distance = UnityEngine.Vector2.Distance(iconPosition, slotPosition);
                if (distance < 0.05f && distance < closestDistance)
                {
                    closestDistance = distance;
                    closestSlot = i;
                }
            }
            // On every drag event, each ingredient slot is restored first: hidden occupants are
            // shown again and ghosts are cleared, so at most one ghost remains after this pass.
            for (int j = 1; j < 3; j++)
            {
                Icon slotIcon = blendsManager.slots[j].GetComponentInChildren<Icon>(includeInactive: true);
                if (slotIcon != null)
                {
                    slotIcon.gameObject.SetActive(value: true);
                }
                blendsManager.HideGhost(j);
            }
            if (closestSlot != -1)
            {
                Icon slotIcon = blendsManager.slots[closestSlot].GetComponentInChildren<Icon>(includeInactive: true);
                if (slotIcon != null)
                {
                    // The slot's current icon is hidden while the ghost previews the replacement.
                    slotIcon.gameObject.SetActive(value: false);
                }
                blendsManager.ShowGhost(closestSlot, GetComponent<UnityEngine.UI.Image>().sprite);
            }
        }
        else
        {
            float iconX = GetComponent<UnityEngine.RectTransform>().position.x / UnityEngine.Screen.width;
            float iconY = GetComponent<UnityEngine.RectTransform>().position.y / UnityEngine.Screen.height;
            // Slot 0 is the only target for icons that are not ingredients, using the same 0.05
            // normalized threshold.
            float slotX = blendsManager.slots[0].GetComponent<UnityEngine.RectTransform>().position.x / UnityEngine.Screen.width;
            float slotY = blendsManager.slots[0].GetComponent<UnityEngine.RectTransform>().position.y / UnityEngine.Screen.height;
            if (UnityEngine.Vector2.Distance(new UnityEngine.Vector2(iconX, iconY), new UnityEngine.Vector2(slotX, slotY)) < 0.05f)
            {
                Icon slotIcon = blendsManager.slots[0].GetComponentInChildren<Icon>(includeInactive: true);
                if (slotIcon != null)
                {
                    slotIcon.gameObject.SetActive(value: false);
                }
                blendsManager.ShowGhost(0, GetComponent<UnityEngine.UI.Image>().sprite);
            }
            else
            {
                Icon slotIcon = blendsManager.slots[0].GetComponentInChildren<Icon>(includeInactive: true);
                if (slotIcon != null)
                {
                    slotIcon.gameObject.SetActive(value: true);
                }
                blendsManager.HideGhost(0);
            }
        }
    }

    public void ResetIcon()
    {
        transform.SetParent(parent);
        transform.localPosition = UnityEngine.Vector3.zero;
        transform.localScale = UnityEngine.Vector3.one;
    }

    private void Update()
    {
        // The tooltip timer runs only while input is enabled, the icon is hovered, sits in its
        // home parent and carries the outline; otherwise the timer resets.
        if (!UnityEngine.Object.FindObjectOfType<InputManager>().IsInputDisabled(ignoreBackgrounds: false) && toolTip && transform.parent == parent && outline != null && outline.activeSelf && outline.transform.parent == transform)
        {
            toolTipTimer += UnityEngine.Time.deltaTime;
            if (toolTipTimer > toolTipMouseOverTime)
            {
                UnityEngine.Object.FindObjectOfType<IngredientIconsManager>().ShowToolTip(GetComponent<Icon>());
            }
        }
        else
        {
            toolTipTimer = 0f;
        }
        if (animationType != AnimationType.FADE_OUT)
        {
            return;
        }
        duration = 0.25f;
        // Alpha is computed before time advances, so the first frame shows alpha 1; at time 0.125
        // the alpha is 0.5, and the fade ends once time reaches 0.25.
        float alpha = UnityEngine.Mathf.Lerp(1f, 0f, time / duration);
        time += UnityEngine.Time.deltaTime;
        UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
        // The Vector4 converts implicitly to a Color, and only the alpha changes.
        image.color = new UnityEngine.Vector4(image.color.r, image.color.g, image.color.b, alpha);
        if (!(time >= duration))
        {
            return;
        }
        animationType = AnimationType.NONE;
        ResetIcon();
        HideParagraphHighlight();
        // After the fade, the icon fades back in at home on the ingredients page. On the options
        // page it is recorded in objectsToRestore and deactivated, and on any other page it is
        // only deactivated.
        if (UnityEngine.Object.FindObjectOfType<GameScreen>().CurrentPage() == PageType.INGREDIENTS)
        {
            StartCoroutine(FadeIconInIngredientSlot());
            return;
        }
        if (UnityEngine.Object.FindObjectOfType<GameScreen>().CurrentPage() == PageType.OPTIONS)
        {
            UnityEngine.Object.FindObjectOfType<GameScreen>().objectsToRestore.Add(gameObject);
        }
        gameObject.SetActive(value: false);
    }

    private System.Collections.IEnumerator FadeIconInIngredientSlot()
    {
        FadeInfo fade = new FadeInfo(fadeIn: true, 0.5f);
        fade.fadingObjects.Add(gameObject);
        // The duration is overridden to 0.25 after the constructor was given 0.5.
        fade.duration = 0.25f;
        yield return StartCoroutine(UnityEngine.Object.FindObjectOfType<FadeManager>().Fade(fade));
        // After the fade-in, gamepad focus returns to this icon.
        if (ControllerManager.IsGamepadEnabled())
        {
            UnityEngine.Object.FindObjectOfType<IngredientIconsManager>().GamepadGetFocus(gameObject);
        }
    }

    private void FadedIn()
    {
        // Select still does nothing while a fade-out is running.
        Select();
    }

    private void FadedOut()
    {
        Unselect();
    }
}
