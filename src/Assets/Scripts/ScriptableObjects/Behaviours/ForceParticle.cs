/// <summary>
/// A force's particle: None by default, Stress or Crying.
/// </summary>
public enum ForceParticle
{
    None,
    Stress,
    Crying
}
