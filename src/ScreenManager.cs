/*
 * Awake starts the start-up sequence. It loads JSON data and the saved options and applies the
 * language and window mode. Then, with mouse and gamepad off, it plays a quote, a logo and the
 * title screen behind a black overlay. Each step is an awaited coroutine, so the timings add up in
 * order. Afterwards it enables either the gamepad, with the title screen taking focus, or the
 * mouse. Fade drives the overlay's alpha and can be called from outside, as can ShowGameScreen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ScreenManager : MonoBehaviour {

    public GameObject titleScreen;
    public GameObject gameScreen;
    public GameObject splashScreen;
    public GameObject fadingScreen;
    public GameObject lighting;
    public GameObject quote;
    public GameObject logo;

    float timer;

    private void Awake()
    {
        StartCoroutine(ShowSplashScreen());
    }

    IEnumerator ShowSplashScreen()
    {
        // JSON data and the saved language are set up before ShowQuote reads any localised text.
        JSONManager.InitializeJSONS();
        // Passing true also finds the options page while it is inactive; the calls below without
        // the flag find it only while it is active.
        OptionsPage optionsPage = FindObjectOfType<OptionsPage>(true);
        optionsPage.Load();
        JSONManager.SetCurrentLanguage(optionsPage.GetLanguageIndex());
        if (!FindObjectOfType<OptionsPage>().Settings().fullScreenOn)
        {
            FindObjectOfType<OptionsPage>().SetWindowed();
        }
        // Mouse and gamepad stay off for the whole intro and are switched back on at the end.
        FindObjectOfType<ControllerManager>().DisableMouse();
        FindObjectOfType<ControllerManager>().DisableGamepad();

        // The black overlay stays on through the quote and the logo; ShowTitleScreen fades it
        // away.
        fadingScreen.SetActive(true);
        yield return StartCoroutine(ShowQuote());
        yield return StartCoroutine(ShowLogo());
        // With the nominal fade durations, the quote takes about 1+0.5+1+0.5+2+1 = 6 s and the
        // logo 0.5+0.5+1.5+0.5 = 3 s. Adding this 2 s pause and 1.5 s for the title gives roughly
        // 12.5 s in all.
        yield return new WaitForSeconds(2.0f);
        yield return StartCoroutine(ShowTitleScreen());
        if (ControllerManager.IsGamepadEnabled())
        {
            FindObjectOfType<ControllerManager>().EnableGamepad();
            titleScreen.GetComponent<TitleScreen>().GamepadGetFocus();
        }
        else
        {
            // Without a gamepad, a saved GAMEPAD input is reset to MOUSE and saved, and the mouse
            // is enabled instead.
            if (FindObjectOfType<OptionsPage>().Settings().input == (int)DeviceType.GAMEPAD)
            {
                FindObjectOfType<OptionsPage>().Settings().input = (int)DeviceType.MOUSE;
                FindObjectOfType<OptionsPage>().SaveCurrentSettings();
            }
            FindObjectOfType<ControllerManager>().EnableMouse();
        }

    }

    /// <summary>
    /// Fades in the first quote line, then the second and third together; then all three fade out
    /// over 1 second.
    /// </summary>
    IEnumerator ShowQuote()
    {
        SfxsPlayer sfxsPlayer = FindObjectOfType<SfxsPlayer>();
        yield return new WaitForSeconds(1.0f);
        // One FadeInfo is reused for every step of the quote; only its object list, direction and
        // duration change between fades.
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        
        TextMeshProUGUI text0 = quote.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        // The quote lines come from entries 7, 8 and 9 of the localised miscellaneous texts, and
        // each line's font is set together with its text.
        text0.text = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().miscellaneous[7];
        text0.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);            
        fadeInfo.fadingObjects.Add(quote.transform.GetChild(0).gameObject);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        yield return new WaitForSeconds(1.0f);

        TextMeshProUGUI text1 = quote.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        text1.text = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().miscellaneous[8];
        text1.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
        TextMeshProUGUI text2 = quote.transform.GetChild(2).GetComponent<TextMeshProUGUI>();
        text2.text = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().miscellaneous[9];
        text2.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);

        fadeInfo.fadingObjects.Clear();
        fadeInfo.fadingObjects.Add(quote.transform.GetChild(1).gameObject);
        fadeInfo.fadingObjects.Add(quote.transform.GetChild(2).gameObject);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        // Together the two waits hold the full quote on screen for 2 s before it fades out.
        yield return new WaitForSeconds(1.0f);
        yield return new WaitForSeconds(1.0f);
        fadeInfo.fadeIn = false;
        fadeInfo.duration = 1.0f;
        fadeInfo.fadingObjects.Clear();
        fadeInfo.fadingObjects.Add(quote.transform.GetChild(0).gameObject);
        fadeInfo.fadingObjects.Add(quote.transform.GetChild(1).gameObject);
        fadeInfo.fadingObjects.Add(quote.transform.GetChild(2).gameObject);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
    }

    IEnumerator ShowLogo()
    {
        // The logo fades in, then its first child, and after 1.5 s both fade out together over 0.5
        // s.
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        fadeInfo.fadingObjects.Add(logo);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
   
        fadeInfo.fadingObjects.Clear();
        fadeInfo.fadingObjects.Add(logo.transform.GetChild(0).gameObject);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        yield return new WaitForSeconds(1.5f);
        fadeInfo.fadeIn = false;
        fadeInfo.duration = 0.5f;
        fadeInfo.fadingObjects.Clear();
        fadeInfo.fadingObjects.Add(logo);
        fadeInfo.fadingObjects.Add(logo.transform.GetChild(0).gameObject);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
    }

    IEnumerator ShowTitleScreen()
    {
        lighting.SetActive(true);
        titleScreen.GetComponent<TitleScreen>().ShowImmediately();
        FindObjectOfType<InputManager>().DisableAll();
        yield return new WaitForSeconds(0.5f);
        // The music is started without being awaited, so it runs alongside the overlay fade.
        StartCoroutine(FindObjectOfType<MusicPlayer>().Play(0));
        yield return StartCoroutine(Fade(true, 1.0f));
        fadingScreen.SetActive(false);
        FindObjectOfType<InputManager>().EnableAll();
        yield return null;
    }

    public void ShowGameScreen(bool rightPage)
    {
        gameScreen.GetComponent<GameScreen>().Init();
        // Init runs right away, before Show starts as a coroutine on this manager.
        StartCoroutine(gameScreen.GetComponent<GameScreen>().Show(rightPage));
    }

    /// <summary>
    /// Lerps the overlay's black alpha over duration seconds, from 1 to 0 when fadeIn is set and
    /// from 0 to 1 otherwise. The last frame snaps to the exact end value. For example, with
    /// duration 1 and 0.4 s frames, alpha 1 and 0.6 are shown, and on the third frame 0.2 is
    /// replaced by 0 before that frame ends.
    /// </summary>
    public IEnumerator Fade(bool fadeIn, float duration)
    {
        float time = 0.0f;
        while (true)
        {
            float alpha = Mathf.Lerp(fadeIn ? 1.0f : 0.0f, fadeIn ? 0.0f : 1.0f, time / duration);
            fadingScreen.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, alpha);
            time += Time.deltaTime;
            if (time >= duration) 
            {
                fadingScreen.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, fadeIn ? 0.0f : 1.0f);
                break;
            }
            yield return null;
        }
    }
}
