/// <summary>
/// Arm side: Left (the zero default) or Right.
/// </summary>
public enum ArmSide
{
    Left,
    Right
}
