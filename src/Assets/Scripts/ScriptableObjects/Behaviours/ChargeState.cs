/// <summary>
/// Charge state: ChargingUp (the zero default) or InCharge.
/// </summary>
public enum ChargeState
{
    ChargingUp,
    InCharge
}
