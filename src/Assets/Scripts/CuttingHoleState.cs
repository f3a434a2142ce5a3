/// <summary>
/// Cutting hole state: Closed (the zero default) or Open.
/// </summary>
public enum CuttingHoleState
{
    Closed,
    Open
}
