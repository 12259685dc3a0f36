/*
 * ScriptableObject asset, creatable from the editor menu, that holds an ordered list of audio
 * clips.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Voice Over", menuName = "ScriptableObjects/Voice Over", order = 10)]
public class VoiceOverData : ScriptableObject
{
    public List<AudioClip> segments;
}
