/*
 * A plain class with no members and no Unity base type.
 */
using UnityEngine;

public class BehaviourVariables
{
}
