using System.Linq;
using UnityEngine;
using Xunit;

public class KitchenTests : Play
{
    [Fact]
    public void LevelStartsMusicAndSpawns()
    {
        StartLevel("Kitchen1");
        Assert.True(Find<GameManager>().gameMusic.GetComponent<AudioSource>().isPlaying);
        Assert.NotEmpty(GameManager.Instance.ingredients);
        int first = GameManager.Instance.ingredients.Count;
        Host.Wait(Content.levels[3].spawnInterval + 0.5f);
        Assert.True(GameManager.Instance.ingredients.Count > first);
        NoErrors();
    }
}
