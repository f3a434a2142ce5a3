/*
 * Gives every particle system on this object and its children one constant start color.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class CustomParticleColor : MonoBehaviour
{
    ParticleSystem.MainModule settings;

    public void ChangeColor(Color _color)
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
        {
            settings = ps.main;
            settings.startColor = new ParticleSystem.MinMaxGradient(_color);
        }
    }
}
