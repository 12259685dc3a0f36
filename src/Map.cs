/*
 * Runs one map screen. Each MapLocation pairs with the highlight button at the same index, and
 * currentLocationIndex marks where the monk icon stands. Init shows the map with its title scroll
 * sized to the name and every highlight, background and room hidden. A click runs
 * MapButtonClicked, which waits for the location's paragraph, moves the monk icon and may reveal
 * the location. Other methods look up locations by paragraph, switch which buttons can be
 * selected, and pick the visible highlight nearest the parent's position.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// An unknown location is revealed on its first click unless stayUnknown is set, and visible gates
/// GetVisibleHighlights.
/// </summary>
[System.Serializable]
public class MapLocation
{
    public bool visible;
    public bool roomVisible;
    public bool unknown;
    public bool stayUnknown;
    public int paragraphIndex;
    public Transform monkPosition;
    public List<GameObject> rooms;
}

/// <summary>
/// Links an update icon to a location by its index in mapLocations, not by paragraph.
/// </summary>
[System.Serializable]
public class UpdateIcon
{
    public int locationIndex;
    public GameObject updateIcon;
}

public class Map : MonoBehaviour
{
    /// <summary>
    /// -1 means no current location, and CurrentLocation and UnsetCurrentLocation test for it.
    /// </summary>
    [HideInInspector]
    public int currentLocationIndex = -1;
    private string mapName;
    public MapLocation[] mapLocations;
    [HideInInspector]
    public MapLocation[] initialMapLocations;
    public GameObject[] highlights;
    public GameObject[] backgrounds;
    public GameObject currentLocationIcon;
    public GameObject titleScroll;
    public GameObject background;
    public UpdateIcon[] updateIcons;
    [HideInInspector]
    public RectTransform scrollLeftSide;
    [HideInInspector]
    public RectTransform scrollMiddle;
    [HideInInspector]
    public RectTransform scrollRightSide;
    [HideInInspector]
    public TextMeshProUGUI scrollText;
    public GameObject visionIcon;

    public void Init(string mapName)
    {
        this.mapName = mapName;
        gameObject.SetActive(true);
        titleScroll.SetActive(true);
        scrollLeftSide = titleScroll.transform.GetChild(0).GetComponent<RectTransform>();
        scrollMiddle = titleScroll.transform.GetChild(1).GetComponent<RectTransform>();
        scrollRightSide = titleScroll.transform.GetChild(2).GetComponent<RectTransform>();
        scrollText = scrollMiddle.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        scrollText.text = mapName;
        scrollText.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
        // Sized like the item tooltip: the middle takes the title's preferred width and the right
        // cap moves past it, so a title 200 wide with a cap 16 wide puts the cap at x 232.
        Vector2 anchoredPosition = scrollMiddle.sizeDelta;
        scrollMiddle.sizeDelta = new Vector2(scrollText.preferredWidth, anchoredPosition.y);
        Vector2 sizeDelta = scrollRightSide.localPosition;
        scrollRightSide.localPosition = new Vector3(scrollMiddle.sizeDelta.x + scrollRightSide.sizeDelta.x * 2, sizeDelta.y);
        currentLocationIcon.SetActive(false);
        // Resets only the alpha, to fully opaque.
        Color currentImageColor = currentLocationIcon.GetComponent<Image>().color;
        currentLocationIcon.GetComponent<Image>().color = new Color(currentImageColor.r, currentImageColor.g, currentImageColor.b, 1);
        // Loops over highlights while indexing mapLocations, so both arrays must be the same
        // length. On a fresh map currentLocationIndex is -1, so no unknown icon starts selected.
        for (int i = 0; i < highlights.Length; i++)
        {
            if (mapLocations[i].unknown)
            {
                highlights[i].GetComponent<MapButton>().SetIcons(FindObjectOfType<GameScreen>().pageRight.unknownLocation, FindObjectOfType<GameScreen>().pageRight.unknownLocationSelected, currentLocationIndex == i);
            }
            highlights[i].SetActive(false);
        }
        for (int i = 0; i < backgrounds.Length; i++)
        {
            backgrounds[i].SetActive(false);
        }
        for (int i=0; i<mapLocations.Length;i++)
        {
            for (int j = 0; j < mapLocations[i].rooms.Count; j++)
            {
                mapLocations[i].rooms[j].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the first update icon registered for the location index, or null if there is none.
    /// </summary>
    public GameObject UpdateIcon(int locationIndex)
    {
        for (int i = 0; i < updateIcons.Length; i++)
        {
            if (updateIcons[i].locationIndex == locationIndex)
            {
                return updateIcons[i].updateIcon;
            }
        }
        return null;
    }

    private List<GameObject> UpdateIcons()
    {
        List<GameObject> icons = new List<GameObject>();
        for (int i = 0; i < updateIcons.Length; i++)
        {
            icons.Add(updateIcons[i].updateIcon);
        }
        return icons;
    }

    /// <summary>
    /// Converts the paragraph to its location index before the lookup, and returns null if no
    /// location opens that paragraph.
    /// </summary>
    public GameObject GetUpdateIcon(int locationParagraph)
    {
        for (int i = 0; i < mapLocations.Length; i++)
        {
            if (mapLocations[i].paragraphIndex == locationParagraph)
            {
                return UpdateIcon(i);
            }
        }
        return null;
    }

    public List<GameObject> GetVisibleUpdateIcons()
    {
        List<GameObject> visibleIcons = new List<GameObject>();
        foreach (GameObject icon in UpdateIcons())
        {
            if (icon.activeSelf)
                visibleIcons.Add(icon);
        }
        return visibleIcons;
    }

    /// <summary>
    /// Resets every button and clears the current location, but leaves the mapLocations flags
    /// unchanged.
    /// </summary>
    public void ResetMap()
    {
        gameObject.SetActive(false);
        for (int i = 0; i < highlights.Length; i++)
        {
            highlights[i].GetComponent<MapButton>().Reset();
        }
        currentLocationIndex = -1;
    }

    public bool IsLocationOnMap(int paragraphIndex)
    {
        for (int i = 0; i < mapLocations.Length; i++)
        {
            if (mapLocations[i].paragraphIndex == paragraphIndex)
                return true;
        }
        return false;
    }

    public GameObject CurrentLocation()
    {
        if (currentLocationIndex != -1)
            return highlights[currentLocationIndex];
        return null;
    }

    public bool IsPointInMask(Vector2 point)
    {
        return RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), point);
    }

    /// <summary>
    /// The location becomes current only after the paragraph coroutine finishes. An object that is
    /// not a highlight resolves to location 0 through GetButtonIndex.
    /// </summary>
    public IEnumerator MapButtonClicked(object button)
    {
        GameObject highlight = (GameObject)button;
        int mapButtonIndex = GetButtonIndex(highlight);
        yield return FindObjectOfType<GameScreen>().ShowParagraphSelectedByMap(mapLocations[mapButtonIndex].paragraphIndex);
        currentLocationIndex = mapButtonIndex;
        currentLocationIcon.gameObject.SetActive(true);
        currentLocationIcon.transform.position = mapLocations[mapButtonIndex].monkPosition.position;
        if (mapLocations[mapButtonIndex].unknown && !mapLocations[mapButtonIndex].stayUnknown)
        {
            StartCoroutine(RevealLocation(mapButtonIndex, true));
        }
    }

    /// <summary>
    /// Clears unknown before the fades start, so a later click does not reveal the location again.
    /// The highlight fades out over 0.25 s, switches to its revealed look, then fades back in over
    /// 0.5 s using the same FadeInfo.
    /// </summary>
    public IEnumerator RevealLocation(int mapButtonIndex, bool selected)
    {
        mapLocations[mapButtonIndex].unknown = false;
        FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);
        fadeInfo.fadingObjects.Add(highlights[mapButtonIndex]);
        yield return FindObjectOfType<FadeManager>().Fade(fadeInfo);
        highlights[mapButtonIndex].GetComponent<MapButton>().ShowHighlight(selected);
        fadeInfo.fadeIn = true;
        fadeInfo.duration = 0.5f;
        yield return FindObjectOfType<FadeManager>().Fade(fadeInfo);
    }

    /// <summary>
    /// Unlike MapButtonClicked, this neither shows the paragraph nor reveals the location.
    /// </summary>
    public void SetCurrentLocation(int mapLocationIndex, bool ignoreInputEnabled = false)
    {
        currentLocationIndex = mapLocationIndex;
        currentLocationIcon.transform.position = mapLocations[mapLocationIndex].monkPosition.position;
        highlights[mapLocationIndex].GetComponent<MapButton>().ForceSetCurrent(true, ignoreInputEnabled, false);
    }

    public void UnsetCurrentLocation()
    {
        if (currentLocationIndex != -1)
        {
            highlights[currentLocationIndex].GetComponent<MapButton>().UnsetCurrent();
        }
        currentLocationIndex = -1;
    }

    /// <summary>
    /// Needs a current location, because with currentLocationIndex at -1 the array access throws.
    /// </summary>
    public void RemoveCurrentLocation()
    {
        mapLocations[currentLocationIndex].visible = false;
        UnsetCurrentLocation();
    }

    /// <summary>
    /// Removes the location from GetVisibleHighlights but leaves its button state as it is.
    /// </summary>
    public void RemoveLocation(int locationIndex)
    {
        mapLocations[locationIndex].visible = false;
    }

    private int GetButtonIndex(GameObject mapButton)
    {
        for (int i = 0; i < highlights.Length; i++)
        {
            if (mapButton == highlights[i])
                return i;
        }
        return 0;
    }

    /// <summary>
    /// True when every highlight other than the current one is disabled, and also when there are no
    /// highlights.
    /// </summary>
    public bool IsDisabled()
    {
        for (int i = 0; i < highlights.Length; i++)
        {
            if (currentLocationIndex != i && highlights[i].GetComponent<MapButton>().disabled == false)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Loops over mapLocations while indexing highlights, so both arrays must be the same length.
    /// </summary>
    public void DisableUncurrentLocations()
    {
        for (int i = 0; i < mapLocations.Length; i++)
        {
            if (currentLocationIndex != i)
                highlights[i].GetComponent<MapButton>().SetUnselectable();
        }
    }

    public void DisableAllLocations()
    {
        for (int i = 0; i < mapLocations.Length; i++)
        {
            highlights[i].GetComponent<MapButton>().SetUnselectable();
        }
    }

    public void EnableAllLocations()
    {
        for (int i = 0; i < mapLocations.Length; i++)
        {
            SetLocationSelectable(i);
        }
    }

    public void SetLocationSelectable(int index)
    {
        highlights[index].GetComponent<MapButton>().SetSelectable();
    }

    public List<GameObject> GetVisibleHighlights()
    {
        List<GameObject> visibleHighlights = new List<GameObject>();
        for (int i = 0; i < mapLocations.Length; i++)
        {
            // The point 30 right and 30 below the highlight's position, scaled by zoom as the
            // pointer is, must lie inside the map's rectangle for it to count as on screen.
            if (highlights[i].GetComponent<MapButton>().disabled == false && mapLocations[i].visible && IsPointInMask(highlights[i].transform.position + new Vector3(30, -30, 0) * background.GetComponent<Zoomable>().ZoomRatio()))
            {
                visibleHighlights.Add(highlights[i]);
            }
        }
        return visibleHighlights;
    }

    /// <summary>
    /// Returns the visible highlight nearest the parent's position, measured in x and y only. It
    /// returns null when none is visible, and on a tie the earlier one wins.
    /// </summary>
    public GameObject GetWatchedHighlight()
    {
        List<GameObject> visibleHighlights = GetVisibleHighlights();
        GameObject watchedHighlight = null;
        float distance = float.PositiveInfinity;
        for (int i = 0; i < visibleHighlights.Count; i++)
        {
            float highlightDistance = Vector2.Distance(visibleHighlights[i].transform.position, transform.parent.position);
            if (highlightDistance < distance)
            {
                distance = highlightDistance;
                watchedHighlight = visibleHighlights[i];
            }
        }
        return watchedHighlight;
    }
}
