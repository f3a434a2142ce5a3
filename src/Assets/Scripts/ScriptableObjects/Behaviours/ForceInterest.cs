/// <summary>
/// Four interests for a force; Alignement is the zero default.
/// </summary>
public enum ForceInterest
{
    Alignement,
    Ingredient,
    Transformation,
    Activation
}
