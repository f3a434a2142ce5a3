public enum MenuType
{
    /// <summary>
    /// main is 0, the default value of a MenuType field.
    /// </summary>
    main,
    map,
    recipeBook,
    pantry
}
