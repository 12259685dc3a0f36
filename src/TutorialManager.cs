/*
 * Copies tutorial entries from JSONManager.currentJson into TutorialData and gives out each one at
 * most once, recording shown ids in tutorialDataDisplayed. When tutorials are off in the options,
 * requested ids are still recorded but nothing is returned. Load must run before GetTutorialData.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TutorialData
{
    public string id;
    public string title;
    public string description;
}

public class TutorialManager : MonoBehaviour
{
    TutorialData[] tutorialData;
    [HideInInspector] public List<string> tutorialDataDisplayed; // list of tutorials displayed, to know which one is showed for the first time

    public void Load()
    {
        tutorialData = new TutorialData[JSONManager.currentJson.tutorials.Count];

        for(int i = 0; i < tutorialData.Length; i++)
        {
            tutorialData[i] = new TutorialData();
            tutorialData[i].id = JSONManager.currentJson.tutorials[i].id;
            tutorialData[i].title = JSONManager.currentJson.tutorials[i].title;
            tutorialData[i].description = JSONManager.currentJson.tutorials[i].description;
        }
    }

    /// <summary>
    /// The first request for a known id returns its data and records it, and later requests return
    /// null. With tutorials on, an unknown id returns null and is not recorded.
    /// </summary>
    public TutorialData GetTutorialData(string id)
    {
        if(!FindObjectOfType<OptionsPage>().Settings().tutorialOn)
        {
            if(!tutorialDataDisplayed.Contains(id))
            {
                tutorialDataDisplayed.Add(id);
            }

            return null;
        }
        
        foreach(TutorialData data in tutorialData)
        {
            if(data.id == id && !tutorialDataDisplayed.Contains(id))
            {
                tutorialDataDisplayed.Add(id);

                return data;
            }
        }

        return null;
    }

    public bool IsTutorialDisplayed(string id)
    {
        return tutorialDataDisplayed.Contains(id);
    }
}
