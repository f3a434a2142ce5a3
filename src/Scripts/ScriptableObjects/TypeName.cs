/// <summary>
/// Eleven food names, Beef to Apple, numbered 0 to 10 in declaration order.
/// </summary>
public enum TypeName
{
    Beef,
    Chicken,
    Salmon,
    Pineapple,
    Fig,
    Artichoke,
    Tomato,
    Carrot,
    Mushroom,
    Banana,
    Apple
}
