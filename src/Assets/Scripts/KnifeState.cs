/// <summary>
/// Knife state: In (the zero default) or Out.
/// </summary>
public enum KnifeState
{
    In,
    Out
}
