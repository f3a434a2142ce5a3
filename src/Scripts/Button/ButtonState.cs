/// <summary>
/// Button state: Off (the zero default) or On.
/// </summary>
public enum ButtonState
{
    Off,
    On
}
