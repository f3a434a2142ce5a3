/*
 * Plays Kitchen1 frame by frame through the stub engine and checks that spawned ingredients show
 * their behaviours: wandering, changing faces, charging, charming, dashing, forcing, hugging, arms
 * on their attach points, spiking, exploding and turning eager in the eager zone. The first stage
 * polls state every frame and ORs it into flags, so a behaviour seen in any single frame passes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BehaviourTests : Play
{
    [Fact]
    public void IngredientsWanderChargeCharmDashForceHugSpikeAndExplode()
    {
        StartLevel("Kitchen1");
        Quiet();
        IngredientScript chicken = Spawn("Chicken", new Vector3(-4, 0.5f, -7));
        IngredientScript beef = Spawn("Beef", new Vector3(4, 0.5f, -7));
        IngredientScript fig = Spawn("Fig", new Vector3(0, 0.5f, 8));
        IngredientScript salmon = Spawn("Salmon", new Vector3(4, 0.5f, 8));
        IngredientScript carrot = Spawn("Carrot", new Vector3(-1, 0.5f, 2));
        IngredientScript tomato = Spawn("Tomato", new Vector3(1, 0.5f, -3));
        IngredientScript artichoke = Spawn("Artichoke", new Vector3(1.8f, 0.4f, -3));
        Vector3 chickenStart = chicken.cTransform.position;
        Texture firstFace = null;
        bool faceChanged = false, charged = false, charmed = false, dashed = false, forced = false, hugged = false;
        // 840 frames, 14 seconds of game time at the default frameTime of 1/60 and a timeScale of
        // 1.
        for (int frame = 0; frame < 60 * 14; frame++)
        {
            Engine.Frame();
            // Once chicken compares equal to null the remaining frames still run, but no flag
            // changes any more.
            if (chicken == null) continue;
            Texture face = chicken.ingredient.faceAnimation.GetFaceTexture(0f);
            // The face sampled in the first polled frame is the reference; any later different
            // texture sets faceChanged.
            firstFace ??= face;
            faceChanged |= face != firstFace;
            charged |= beef != null && beef.behaviourVariables is ChargeBehaviourVariables c && c.state == ChargeState.InCharge;
            charmed |= GameManager.Instance.ingredients.Any(i => i.charmed && i.charmingIngredient == fig);
            dashed |= salmon != null && salmon.bubbleFX.isPlaying;
            forced |= carrot != null && carrot.behaviourVariables is ForceBehaviourVariables;
            hugged |= tomato != null && tomato.hugged && tomato.hugger != null;
        }
        Assert.True(Vector3.Distance(chicken.cTransform.position, chickenStart) > 1f);
        Assert.True(faceChanged);
        Assert.True(charged);
        Assert.True(charmed);
        Assert.True(dashed);
        Assert.True(forced);
        Assert.True(hugged);

        // The arms hang on their ingredient's attach points
        Quiet();
        ArmsRenderer arms = Spawn("Chicken", new Vector3(0, 0.5f, 5)).armsRenderer;
        Host.Wait(3f);
        Assert.Equal(Content.ingredients["Chicken"].armsAttachPoints.uncutPositions.leftArmAttachPoint, arms.leftArmAttachPoint);

        // Spike: an ingredient crowded by two others spikes them away
        Quiet();
        IngredientScript pineapple = Spawn("Pineapple", new Vector3(0, 0.5f, 0));
        IngredientScript first = Spawn("Chicken", new Vector3(1.2f, 0.5f, 0));
        IngredientScript second = Spawn("Chicken", new Vector3(-1.2f, 0.5f, 0));
        pineapple.lastBehaviourTime = -100f;
        bool spiked = false;
        // Stops at the first frame where either chicken is spiked, after at most 360 frames, six
        // seconds at 60 frames per second.
        for (int frame = 0; frame < 60 * 6 && !spiked; frame++)
        {
            Engine.Frame();
            spiked = first.spiked || second.spiked;
        }
        Assert.True(spiked);

        // Explode on contact: a neighbour too close blows up
        Quiet();
        Spawn("Mushroom", new Vector3(0, 0.5f, 0));
        IngredientScript victim = Spawn("Chicken", new Vector3(0.6f, 0.5f, 0));
        Host.Wait(0.1f);
        // The chicken 0.6 units from the mushroom must be gone within 0.1 seconds, six frames at
        // the default frame time.
        Assert.True(victim == null);

        // The eager zone makes an ingredient eager while it stands in it
        IngredientScript eager = Spawn("Chicken", new Vector3(0, 0.5f, 4));
        Drag(eager.cTransform.position, Kitchen.eagerZone);
        Host.Wait(1f);
        Assert.True(eager.eager);
        NoErrors();
    }
}
