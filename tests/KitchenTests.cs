/*
 * Plays the kitchen levels through the Play helpers. Each test loads a level by way of the menu,
 * and most then call Quiet so that only the ingredients the test spawns are present. The tests
 * then drive fingers, taps and waits, and check the state of the game objects. KitchenTests covers
 * a level's start and the finger drag. StationTests covers the buttons and each station that cuts,
 * cooks, burns, throws back or freezes. World points from Kitchen go through OnScreen before any
 * touch, and each test ends with NoErrors, so any logged line starting with "Error" also fails it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests the level's opening and the finger that picks up, carries and drops an ingredient.
/// </summary>
public class KitchenTests : Play
{
    [Fact]
    public void LevelStartsMusicAndSpawns()
    {
        // This test skips Quiet, so the level's own spawning is what gets counted.
        StartLevel("Kitchen1");
        Assert.True(Find<GameManager>().gameMusic.GetComponent<AudioSource>().isPlaying);
        Assert.NotEmpty(GameManager.Instance.ingredients);
        int first = GameManager.Instance.ingredients.Count;
        // Waits one spawn interval plus half a second, so at least one more spawn must have
        // happened and the count must be above the one taken just after loading.
        Host.Wait(Content.levels[3].spawnInterval + 0.5f);
        Assert.True(GameManager.Instance.ingredients.Count > first);
        NoErrors();
    }

    [Fact]
    public void FingerDragsTheNearestIngredientAndDropsItStunned()
    {
        StartLevel("Kitchen3");
        Quiet();
        // The finger goes down at x = 0.3, which is 0.3 from this chicken and 1.7 from the
        // artichoke at x = 2, so the chicken is the nearest and the one expected to be held.
        IngredientScript near = Spawn("Chicken", new Vector3(0, 0.5f, -3));
        IngredientScript far = Spawn("Artichoke", new Vector3(2, 0.5f, -3));
        // Lets the two spawned ingredients run some frames before the touch.
        Host.Wait(0.2f);
        Vector3 target = new Vector3(0, 0.5f, 3);
        Host.Down(0, OnScreen(new Vector3(0.3f, 0, -3)));
        Assert.True(near.held);
        Assert.False(far.held);
        // The same 20 steps as Drag, but the finger stays down so the line renderer and the circle
        // can be checked while it is held.
        for (int i = 1; i <= 20; i++) Host.Move(0, OnScreen(Vector3.Lerp(new Vector3(0.3f, 0, -3), target, i / 20f)));
        Host.Wait(0.3f);
        InteractionManager finger = Find<InteractionManager>();
        Assert.True(finger.lineRenderer.enabled);
        // Over a drag of about 6 units along z, the circle is expected to have grown past scale 1.
        Assert.True(finger.circleTransform.localScale.x > 1f);
        Host.Up(0);
        Assert.False(near.held);
        // Lifting the finger drops the chicken stunned.
        Assert.True(near.stunned);
        Host.Wait(1f);
        // Only x and z are compared here, since the height is checked on its own just below,
        // within 0.1 of the counter's 0.5.
        Assert.True(Vector2.Distance(near.cTransform.position.ToXZ(), target.ToXZ()) < 1f);
        Assert.True(Mathf.Abs(near.cTransform.position.y - 0.5f) < 0.1f);
        // The artichoke was never held, so it must stay within 1.5 of where it was spawned.
        Assert.True(Vector3.Distance(far.cTransform.position, new Vector3(2, 0.5f, -3)) < 1.5f);

        // From a fridge spot: frozen there, thawed when picked up
        Drag(near.cTransform.position, Kitchen.fridgeSpots[0]);
        // Half a second on the fridge spot is enough for the ingredient to be frozen there.
        Host.Wait(0.5f);
        Assert.True(near.frozen);
        Drag(near.cTransform.position, new Vector3(0, 0.5f, 0));
        // The drag off the spot must both thaw it and clear its spot.
        Assert.False(near.frozen);
        Assert.Null(near.currentSpot);
        NoErrors();
    }
}

/// <summary>
/// Tests the buttons and the cooking, cutting, freezing and throwing stations of the kitchen
/// levels.
/// </summary>
public class StationTests : Play
{
    /// <summary>
    /// True when any playing AudioSource has a clip of that name. Sources with no clip are skipped,
    /// so they never match.
    /// </summary>
    static bool Playing(string sound) => FindAll<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == sound);

    [Fact]
    public void ButtonsHoldAndToggle()
    {
        StartLevel("Kitchen3");
        Quiet();
        // The hot plate's button works while it is held.
        ButtonScript hold = Find<HotPlateScript>().button;
        // Each state change below gets 0.1 s for the button and its sound to follow the finger.
        Host.Down(0, OnScreen(Kitchen.hotPlateButton));
        Host.Wait(0.1f);
        Assert.Equal(ButtonState.On, hold.state);
        Assert.True(Playing("buttonPress"));
        Host.Up(0);
        Host.Wait(0.1f);
        Assert.Equal(ButtonState.Off, hold.state);
        Assert.True(Playing("buttonRelease"));

        ButtonScript toggle = Find<LaserScript>().buttons[0];
        // Tap puts the finger down and lifts it with no frame between, so the toggle must switch
        // on the press and stay on after release. A second tap 0.2 s later switches it off.
        Tap(Kitchen.laserButton);
        Assert.Equal(ButtonState.On, toggle.state);
        Assert.True(Playing("toggleOn"));
        Host.Wait(0.2f);
        Tap(Kitchen.laserButton);
        Assert.Equal(ButtonState.Off, toggle.state);

        // The cutting plate's button is a held one too: on from the frame it is pressed, off once let go
        ButtonScript knife = Find<CuttingPlateScript>().buttons[0];
        Host.Down(0, OnScreen(Kitchen.cuttingPlateButton));
        // Checked right after Down with no wait, so the state must change within the press itself.
        Assert.Equal(ButtonState.On, knife.state);
        Host.Up(0);
        Host.Wait(0.1f);
        Assert.Equal(ButtonState.Off, knife.state);

        // An ingredient dropped on a held button keeps it on while it stays there
        IngredientScript chicken = Spawn("Chicken", new Vector3(0, 0.5f, 6));
        Drag(chicken.cTransform.position, Kitchen.hotPlateButton);
        Host.Wait(0.8f);
        Assert.Equal(ButtonState.On, hold.state);
        NoErrors();
    }

    [Fact]
    public void KnifeCutsOnceASecondKeepingTheCookingThenCrushes()
    {
        StartLevel("Kitchen3");
        Quiet();
        // A cooked chicken, so the test can check that cutting keeps the cooked flag.
        Spawn("Chicken", Kitchen.cuttingPlate, cooked: true);
        Host.Wait(0.2f);
        Tap(Kitchen.cuttingPlateButton);
        Host.Wait(0.8f);
        // Single also checks that the cut leaves exactly one ingredient, not the whole one plus a
        // piece.
        IngredientScript cut = GameManager.Instance.ingredients.Single();
        Assert.True(cut.cut && cut.cooked);
        Assert.Equal("Chicken", cut.ingredient.name);
        // Calling OnCut straight away, 0.8 s after the first cut, must not cut again.
        Assert.False(cut.OnCut());
        Host.Wait(0.7f);
        // Puts the piece back on the plate so the second press reaches it.
        cut.cTransform.position = Kitchen.cuttingPlate;
        Host.Wait(0.5f);
        Tap(Kitchen.cuttingPlateButton);
        Host.Wait(1.5f);
        // A second cut of a piece that is already cut crushes it, leaving no ingredient.
        Assert.Empty(GameManager.Instance.ingredients);
        NoErrors();
    }

    [Fact]
    public void HoleThrowsBackCutThroughThePortal()
    {
        StartLevel("Kitchen1");
        Quiet();
        // A finger drops a tomato at one corner of the hole and holds its button, then a chicken at the opposite corner.
        Vector3 from = Kitchen.spawnZone, hole = Kitchen.cuttingHole, corner = new Vector3(0.4f, 0, 0.4f);
        GameObject tomato = Spawn("Tomato", from).gameObject;
        Drag(from, hole - corner);
        Hold(Kitchen.cuttingHoleButton, 0.5f);
        GameObject chicken = Spawn("Chicken", from).gameObject;
        Drag(from, hole + corner);
        Hold(Kitchen.cuttingHoleButton, 0.5f);
        Host.Wait(1.5f);
        // Unity's == null is true for destroyed objects, so both objects that fell must be
        // destroyed.
        Assert.True(tomato == null && chicken == null);   // what fell through is gone, not left falling
        // Both come back as new ingredients, compared by name after sorting.
        Assert.Equal(new[] { "Chicken", "Tomato" }, GameManager.Instance.ingredients.Select(i => i.ingredient.name).OrderBy(n => n));
        Host.Wait(6f);
        // What the portal throws comes down on the counter, between the walls.
        foreach (IngredientScript back in GameManager.Instance.ingredients)
        {
            Vector3 at = back.cTransform.position;
            Assert.True(back.cut);
            Assert.True(back.cCollider.enabled);
            // The throw must land inside |x| < 6 and |z| < 10, at counter height 0.5 ± 0.2. The
            // message names the ingredient and where it is.
            Assert.True(Mathf.Abs(at.x) < 6f && Mathf.Abs(at.z) < 10f && Mathf.Abs(at.y - 0.5f) < 0.2f, back.ingredient.name + " at " + at);
        }
        NoErrors();
    }

    [Fact]
    public void BearPawCutsWhatItSweeps()
    {
        StartLevel("Kitchen2");
        Quiet();
        // Halfway between the paw's start and end points, on its sweep.
        IngredientScript carrot = Spawn("Carrot", (Kitchen.bearStart + Kitchen.bearEnd) / 2);
        // A 20 s stun keeps the carrot in place until the paw comes.
        carrot.Stun(20f, false, false);
        // One full paw period plus 2 s, so at least one sweep has happened.
        Host.Wait(Find<BearZoneScript>().frequency + 2f);
        Assert.Contains(GameManager.Instance.ingredients, i => i.cut && i.ingredient.name == "Carrot");
        NoErrors();
    }

    [Fact]
    public void HotPlateBarbecueAndLaserCook()
    {
        StartLevel("Kitchen3");
        Quiet();
        // The fig is stunned so it stays on the plate for the whole hold.
        IngredientScript onPlate = Spawn("Fig", Kitchen.hotPlate);
        onPlate.Stun(20f, false, false);
        // Held 0.6 s past the uncut cooking time: long enough to cook, too short to burn.
        Hold(Kitchen.hotPlateButton, Content.fruit.uncutCookingTime + 0.6f);
        Assert.True(onPlate.cooked);
        Assert.False(onPlate.burnt);

        // One that leaves the plate and comes back to another smoke slot is still cooking there
        Vector3 away = Kitchen.hotPlate + new Vector3(4f, 0, 0);
        onPlate.cTransform.position = away;
        IngredientScript other = Spawn("Chicken", Kitchen.hotPlate);
        other.Stun(20f, false, false);
        // Finger 1 keeps the plate on, leaving finger 0 free for other touches.
        Host.Down(1, OnScreen(Kitchen.hotPlateButton));
        Host.Wait(0.5f);
        // 0.8 along z from the plate's centre is another smoke slot of the same plate.
        onPlate.cTransform.position = Kitchen.hotPlate + new Vector3(0, 0, 0.8f);
        Host.Wait(0.2f);
        onPlate.cTransform.position = away;
        Host.Wait(0.2f);
        other.cTransform.position = away - new Vector3(0, 0, 2f);
        Host.Wait(0.2f);
        onPlate.cTransform.position = Kitchen.hotPlate;
        Host.Wait(0.2f);
        // After leaving and coming back, the fig must be cooking again.
        Assert.True(onPlate.cooking);
        Host.Up(1);

        IngredientScript lasered = Spawn("Salmon", Kitchen.laserTarget);
        Host.Wait(0.2f);
        Tap(Kitchen.laserButton);
        Host.Wait(0.2f);
        // One tap of the laser cooks a salmon on its target within 0.2 s.
        Assert.True(lasered.cooked);

        // The barbecue is in Kitchen2, so the level is loaded again.
        StartLevel("Kitchen2");
        Quiet();
        // Placed 1.5 from the grill's centre, where it cooks.
        IngredientScript grilled = Spawn("Beef", Kitchen.barbecue + new Vector3(1.5f, 0.5f, 0));
        grilled.Stun(20f, false, false);
        Host.Wait(Content.meat.uncutCookingTime + 0.2f);
        Assert.True(grilled.cooked);
        IngredientScript carbonized = Spawn("Carrot", Kitchen.barbecue + new Vector3(0, 0.5f, 0));
        Host.Wait(0.1f);
        // A carrot dropped at the grill's centre must be destroyed within 0.1 s.
        Assert.True(carbonized == null);
        NoErrors();
    }

    [Fact]
    public void OvercookedBurnsExplodesAndScaresNeighbours()
    {
        StartLevel("Kitchen3");
        Quiet();
        // Already cooked, so the hold below only has to reach the burning time.
        IngredientScript fig = Spawn("Fig", Kitchen.hotPlate, cut: false, cooked: true);
        fig.Stun(20f, false, false);
        // 2.5 units away on x: not on the plate, but near enough to be scared.
        IngredientScript neighbour = Spawn("Chicken", Kitchen.hotPlate + new Vector3(2.5f, 0, 0));
        Hold(Kitchen.hotPlateButton, Content.fruit.uncutBurningTime + 0.6f);
        // The burnt fig is destroyed and also removed from the ingredient list.
        Assert.True(fig == null);
        Assert.DoesNotContain(fig, GameManager.Instance.ingredients);
        Assert.True(neighbour.spiked);
        Assert.True(neighbour.stressFX.isPlaying);
        NoErrors();
    }

    [Fact]
    public void HandleOpensTheFridgeAndASpotFreezes()
    {
        StartLevel("Kitchen3");
        Quiet();
        FridgeDoorScript door = Find<FridgeDoorScript>();
        ParticleSystem mist = Find<FridgeParticleScript>().openFridgePsys;
        // Drags the handle 2 units to the right and holds it there for 0.5 s before lifting.
        Drag(Kitchen.fridgeHandle, Kitchen.fridgeHandle + new Vector3(2f, 0, 0), 0.5f);
        Host.Wait(1f);
        // The handle must end more than 1 unit past its lowest x, with the door raised to within
        // 0.1 of its open height.
        Assert.True(Find<Handle>().transform.position.x > door.handle.minX + 1f);
        Assert.True(door.transform.localPosition.y > door.openY - 0.1f);
        Assert.True(mist.isPlaying);

        // Dropped 1 unit above the second fridge spot.
        IngredientScript salmon = Spawn("Salmon", Kitchen.fridgeSpots[1] + Vector3.up);
        Host.Wait(0.5f);
        Assert.True(salmon.frozen);
        Assert.True(salmon.rb.isKinematic);
        // The spot and the ingredient point at each other.
        Assert.Same(salmon, salmon.currentSpot.currentIngredient);
        Host.Wait(5f);
        // After 5 s the frozen salmon must still sit within 0.1 of the spot.
        Assert.True(Vector3.Distance(salmon.cTransform.position, Kitchen.fridgeSpots[1]) < 0.1f);
        NoErrors();
    }
}
