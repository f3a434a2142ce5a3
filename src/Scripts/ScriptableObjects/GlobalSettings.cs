/*
 * Shared tuning: streak texts and scores, uncut and uncooked malus, eager and panic arm
 * animations, and panic speed, duration and distance.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "GlobalSettings", menuName = "SkewIt/Settings")]
public class GlobalSettings : ScriptableObject
{
    public List<string> streakTexts;
    public List<int> streakScores;

    public int uncutMalus;
    public int uncookedMalus;

    public ArmsAnimation eagerArmsAnimation;

    public ArmsAnimation panickArmsAnimation;
    public float panickSpeed;
    public float panickDuration;
    public float panickDistance;
}
