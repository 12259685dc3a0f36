/*
 * Counts errors, intuitions and revelations in the WAD held by WadManager, and turns those counts
 * into a sphere rank from 0 to 8.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour {

    public void AddError()
    {
        WAD wad = FindObjectOfType<WadManager>().wad;
        wad.numErrors++;
        // Errors are capped at 100.
        wad.numErrors = Mathf.Min(wad.numErrors, 100);
        Debug.Log("Add Error: " + wad.numErrors.ToString());
    }

    public void AddIntuition()
    {
        FindObjectOfType<WadManager>().wad.numIntuitions++;
        Debug.Log("Add Intuition: " + FindObjectOfType<WadManager>().wad.numIntuitions.ToString());
    }

    public void AddRevelation()
    {
        FindObjectOfType<WadManager>().wad.numRevelations++;
        Debug.Log("Add Revelation: " + FindObjectOfType<WadManager>().wad.numRevelations.ToString());
    }

    public int GetSphere(bool disease)
    {
        WAD wad = FindObjectOfType<WadManager>().wad;
        // Starts at 141 and subtracts one per error and per intuition, two per revelation, and 20
        // for disease, with a floor of 0. For example, 10 errors, 5 intuitions, 3 revelations and
        // disease give 141-10-5-6-20 = 100, which is sphere 5.
        int score = 141;
        score -= wad.numErrors;
        score -= wad.numIntuitions;
        score -= wad.numRevelations * 2;
        score -= disease ? 20 : 0;
        score = Mathf.Max(score, 0);
        if (score == 0)
        {
            return 0;
        }
        if (score <= 20)
        {
            return 1;
        }
        if (score <= 40)
        {
            return 2;
        }
        if (score <= 60)
        {
            return 3;
        }
        if (score <= 80)
        {
            return 4;
        }
        if (score <= 100)
        {
            return 5;
        }
        if (score <= 120)
        {
            return 6;
        }
        if (score <= 140)
        {
            return 7;
        }
        // Only a score with no deductions at all reaches sphere 8.
        if (score == 141) 
        {
            return 8;
        }
        return 0;
    }
}
