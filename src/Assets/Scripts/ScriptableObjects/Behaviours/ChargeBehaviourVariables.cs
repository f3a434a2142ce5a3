/*
 * Per-ingredient charge state: the countdown timer and current phase.
 */
using UnityEngine;

public class ChargeBehaviourVariables : BehaviourVariables {
    public float timer;
	public ChargeState state;
}
