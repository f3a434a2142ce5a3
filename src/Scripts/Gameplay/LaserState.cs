public enum LaserState
{
    /// <summary>
    /// Null is the first member, so it is the default value.
    /// </summary>
    Null,
    Firing
}
