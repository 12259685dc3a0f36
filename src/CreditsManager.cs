/// <summary>
/// Runs the end credits on a full-screen panel. Init resets the panel to fully transparent black,
/// hides the scrolling root, fills the thanks label with a localized string in the menu font and
/// puts the root back at its local origin. Scroll runs ShowTitle, which fades the panel in, shows
/// the root with its first grandchild hidden, disables all input and waits two seconds. It then
/// moves the root upward every frame until the thanks label passes y 540. At that point it pins the
/// label, waits three seconds, grants an achievement and re-enables input. ShowDemoTitle also fades
/// that hidden grandchild in, and HideTitle fades the panel and the root's first child out.
/// </summary>
public class CreditsManager : UnityEngine.MonoBehaviour
{
    public UnityEngine.Transform root;
    public UnityEngine.Transform thanks;
    public float speed;

    public void Init()
    {
        gameObject.SetActive(value: true);
        // Alpha starts at zero so the panel stays invisible until a fade-in runs on it.
        GetComponent<UnityEngine.UI.Image>().color = new UnityEngine.Color(0f, 0f, 0f, 0f);
        root.gameObject.SetActive(value: false);
        thanks.gameObject.SetActive(value: true);
        thanks.GetComponent<TMPro.TextMeshProUGUI>().text = UnityEngine.Object.FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().miscellaneous[5];
        thanks.GetComponent<TMPro.TextMeshProUGUI>().font = UnityEngine.Object.FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.MENU_ITEM);
        // Resetting the root to its local origin makes every run of Scroll start from the same
        // place.
        root.localPosition = UnityEngine.Vector3.zero;
    }

    public System.Collections.IEnumerator ShowTitle()
    {
        FadeInfo fade = new FadeInfo(fadeIn: true, 2f);
        fade.fadingObjects.Add(gameObject);
        yield return StartCoroutine(UnityEngine.Object.FindObjectOfType<FadeManager>().Fade(fade));
        root.gameObject.SetActive(value: true);
        // This grandchild stays hidden for the title; ShowDemoTitle later fades it in.
        root.GetChild(0).GetChild(0).gameObject.SetActive(value: false);
        // Input stays disabled until Scroll re-enables it after the thanks label settles.
        UnityEngine.Object.FindObjectOfType<InputManager>().DisableAll();
        yield return new UnityEngine.WaitForSeconds(2f);
    }

    public System.Collections.IEnumerator ShowDemoTitle()
    {
        FadeInfo fade = new FadeInfo(fadeIn: true, 2f);
        fade.fadingObjects.Add(gameObject);
        yield return StartCoroutine(UnityEngine.Object.FindObjectOfType<FadeManager>().Fade(fade));
        root.gameObject.SetActive(value: true);
        root.GetChild(0).GetChild(0).gameObject.SetActive(value: false);
        UnityEngine.Object.FindObjectOfType<InputManager>().DisableAll();
        yield return new UnityEngine.WaitForSeconds(2f);
        // The second fade uses the constructor's default for the second parameter.
        fade = new FadeInfo(fadeIn: true);
        // The list is cleared so that only the grandchild is faded, whatever the constructor put
        // in it.
        fade.fadingObjects.Clear();
        fade.fadingObjects.Add(root.GetChild(0).GetChild(0).gameObject);
        yield return StartCoroutine(UnityEngine.Object.FindObjectOfType<FadeManager>().Fade(fade));
        yield return new UnityEngine.WaitForSeconds(2f);
    }

    public System.Collections.IEnumerator HideTitle()
    {
        FadeInfo fade = new FadeInfo(fadeIn: false);
        fade.fadingObjects.Add(gameObject);
        // The root's first child fades out together with the panel and is set active again once
        // the fade ends.
        fade.fadingObjects.Add(root.GetChild(0).gameObject);
        yield return StartCoroutine(UnityEngine.Object.FindObjectOfType<FadeManager>().Fade(fade));
        root.GetChild(0).gameObject.SetActive(value: true);
    }

    public System.Collections.IEnumerator Scroll()
    {
        yield return StartCoroutine(ShowTitle());
        while (true)
        {
            // Speed is in units per second; at speed 60 and a 0.016 s frame, the root moves up
            // 0.96.
            UnityEngine.Vector3 translation = speed * UnityEngine.Time.deltaTime * UnityEngine.Vector3.up;
            root.position += translation;
            // The check uses world y; once the label passes 540 it is pinned at 540 with z set to
            // 0, and the coroutine ends.
            if (thanks.position.y > 540.0)
            {
                thanks.position = new UnityEngine.Vector3(thanks.position.x, 540f, 0f);
                yield return new UnityEngine.WaitForSeconds(3f);
                GlobalDataManager.AddAchievement("THANK_YOU_FROM_THE_TEAM");
                UnityEngine.Object.FindObjectOfType<InputManager>().EnableAll();
                yield break;
            }
            yield return null;
        }
    }
}
