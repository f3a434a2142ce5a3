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

    [Fact]
    public void FingerDragsTheNearestIngredientAndDropsItStunned()
    {
        StartLevel("Kitchen3");
        Quiet();
        IngredientScript near = Spawn("Chicken", new Vector3(0, 0.5f, -3));
        IngredientScript far = Spawn("Artichoke", new Vector3(2, 0.5f, -3));
        Host.Wait(0.2f);
        Vector3 target = new Vector3(0, 0.5f, 3);
        Host.Down(0, Host.OnScreen(new Vector3(0.3f, 0, -3)));
        Assert.True(near.held);
        Assert.False(far.held);
        for (int i = 1; i <= 20; i++) Host.Move(0, Host.OnScreen(Vector3.Lerp(new Vector3(0.3f, 0, -3), target, i / 20f)));
        Host.Wait(0.3f);
        InteractionManager finger = Find<InteractionManager>();
        Assert.True(finger.lineRenderer.enabled);
        Assert.True(finger.circleTransform.localScale.x > 1f);
        Host.Up(0);
        Assert.False(near.held);
        Assert.True(near.stunned);
        Host.Wait(1f);
        Assert.True(Vector2.Distance(near.cTransform.position.ToXZ(), target.ToXZ()) < 1f);
        Assert.True(Mathf.Abs(near.cTransform.position.y - 0.5f) < 0.1f);
        Assert.True(Vector3.Distance(far.cTransform.position, new Vector3(2, 0.5f, -3)) < 1.5f);

        // From a fridge spot: frozen there, thawed when picked up
        Drag(near.cTransform.position, Kitchen.fridgeSpots[0]);
        Host.Wait(0.5f);
        Assert.True(near.frozen);
        Drag(near.cTransform.position, new Vector3(0, 0.5f, 0));
        Assert.False(near.frozen);
        Assert.Null(near.currentSpot);
        NoErrors();
    }
}
