/*
 * Serializable holder for one help text, filled from JSON by HelpManager.Load.
 */
using UnityEngine;

[System.Serializable]
public class HelpData
{
    public string description;
}
