/// <summary>
/// Three button modes: Hold (the zero default), Toggle and Impulse.
/// </summary>
public enum ButtonMode
{
    Hold,
    Toggle,
    Impulse
}
