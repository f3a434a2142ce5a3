/*
 * Serializable record for one level: completion, best score, indices, name and unlocked flag.
 */
using UnityEngine;

[System.Serializable]
public class Level
{
    public int completion;
    public int bestScore;
    public int index;
    public int worldIndex;
    public string levelName;
    public bool unlocked;
}
