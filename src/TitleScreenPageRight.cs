/*
 * Holds the right page's ornament and spheres objects that TitleScreen fades and toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class TitleScreenPageRight : MonoBehaviour
{
    public GameObject ornament;

    public GameObject spheres;
}
