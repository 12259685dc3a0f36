/*
 * Holds the left-page objects that TitleScreen fades, localizes and toggles; scoreNames and
 * scoreValues are indexed in parallel, and spheresSprites by sphere index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TitleScreenPageLeft : MonoBehaviour
{
    public GameObject title;

    public GameObject ornament;

    public List<GameObject> menuItems;
    public List<GameObject> dividers;

    public TextMeshProUGUI scoreTitle;

    public Image spheres;

    public Sprite[] spheresSprites;

    public List<TextMeshProUGUI> scoreNames;

    public List<TextMeshProUGUI> scoreValues;

    public GameObject mainMenu;
}
