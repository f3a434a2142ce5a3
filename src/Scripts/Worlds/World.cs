using System.Collections.Generic;
using UnityEngine;
using System;
/// <summary>
/// This homonymous class stores all the worlds fields and methods
/// </summary>
[Serializable]
public class World 
{
    /// price of the world
    public int price;
    /// represents if the world is unlocked
    public bool unlocked;
    ///the levels inside the world
    public List<Level> levels;
    ///the sprite for the world button
    public Sprite sprite;
    ///the sprite for the world button
    public Sprite greySprite;

    /// <summary>
    /// Only sets the flag; it neither checks nor deducts the price.
    /// </summary>
    public void Unlock()
    {
        unlocked = true;
    }
}
