/// <summary>
/// Force state: Approach (the zero default) or Avoid.
/// </summary>
public enum ForceState
{
    Approach,
    Avoid
}
