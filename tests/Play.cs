using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the player does: the scenes it builds, touches fed as a finger would, frames at 60 per second.
public abstract class Play : IDisposable
{
    /// <summary>
    /// A new temp folder for each test, so no save carries over between tests. Dispose deletes it.
    /// </summary>
    protected readonly string data = Path.Combine(Path.GetTempPath(), "skewit-tests-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> log = new List<string>();

    protected Play()
    {
        Host.Boot(data, 1);
        // Lines are kept so Press and NoErrors can search them.
        Engine.log = line => log.Add(line);
    }

    public void Dispose()
    {
        // Console logging is restored before the folder is deleted.
        Engine.log = Console.WriteLine;
        Directory.Delete(data, true);
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    protected static T[] FindAll<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    // The save from the menu first (the day's recipe, completions), then the level as its button loads it.
    protected void StartLevel(string level)
    {
        // The menu loads first so the level starts with the save the menu read.
        Host.Load("Menu");
        Host.Wait(0.5f);
        MenuManager.Instance.LoadLevel(level);
        Host.Wait(1.5f);
        Assert.Equal(level, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    // A quiet kitchen: no more random spawns, and the level's first ingredients gone.
    protected void Quiet()
    {
        SpawnManager.Instance.canSpawn = false;
        // Each ingredient is dropped from the list at once, because Unity only destroys it at the
        // end of the frame. The wait lets those destroys take effect.
        foreach (IngredientScript i in FindAll<IngredientScript>()) { GameManager.Instance.ingredients.Remove(i); UnityEngine.Object.Destroy(i.gameObject); }
        Host.Wait(0.1f);
    }

    protected static IngredientScript Spawn(string name, Vector3 at, bool cut = false, bool cooked = false)
    {
        IngredientScript ingredient = SpawnManager.Instance.SpawnIngredient(Content.ingredients[name], cut, cooked);
        // The position is set after spawning, replacing wherever the spawn put it.
        ingredient.cTransform.position = at;
        return ingredient;
    }

    // Where a point of the world is on the screen, in pixels.
    protected static Vector2 OnScreen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    // A finger put down on a point of the world, moved to another in small steps, held there, and lifted.
    protected static void Drag(Vector3 from, Vector3 to, float hold = 0.3f, int finger = 0)
    {
        Host.Down(finger, OnScreen(from));
        // Twenty steps, and the last one, at i / 20 = 1, lands exactly on the target.
        for (int i = 1; i <= 20; i++) Host.Move(finger, OnScreen(Vector3.Lerp(from, to, i / 20f)));
        Host.Wait(hold);
        Host.Up(finger);
    }

    protected static void Hold(Vector3 at, float seconds, int finger = 0)
    {
        Host.Down(finger, OnScreen(at));
        Host.Wait(seconds);
        Host.Up(finger);
    }

    protected static void Tap(Vector3 at)
    {
        Host.Down(0, OnScreen(at));
        Host.Up(0);
    }

    // A UI button pressed as the player's input line does; it must be on screen.
    protected void Press(string button)
    {
        Host.Command("press " + button);
        // The game logs this line when the button is not showing.
        Assert.DoesNotContain(button + " is not on screen", log);
    }

    /// <summary>
    /// Any log line starting with "Error" fails the test.
    /// </summary>
    protected void NoErrors() => Assert.DoesNotContain(log, l => l.StartsWith("Error"));
}
