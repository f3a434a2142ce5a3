/// <summary>
/// Names three values, Good, Neutral and Evil, numbered 0 to 2 by default.
/// </summary>
public enum Alignement
{
    Good,
    Neutral,
    Evil
}
