/*
 * Defines one ingredient as an asset: type, cut and uncut visuals, high points, arm attach points,
 * blood color, stun time, idle arms, alignment, behaviours and score penalty flags. BarbecueScript
 * uses the high point that matches the cut state as an effect offset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Ingredient", menuName = "SkewIt/Ingredient")]
public class Ingredient : ScriptableObject
{
	public IngredientType type;

	#region ===== Visuals
	[Space]
	[Header("Visuals")]
	public Mesh uncutMesh;
	public Mesh cutMesh;
	public Material uncutMat;
	public Material cutMat;
	public bool customMaterial;
	public Material uncutCustomMat;
	public Material cutCustomMat;
	public float uncutHighPoint;
	public float cutHighPoint;
	public ArmsAttachPoint armsAttachPoints;
	public FaceAnimation faceAnimation;
	public Color bloodColor;
	#endregion

	#region ==== IA
	[Space]
	[Header("IA")]
	public float stunTime;
	public ArmsAnimation idleArmAnimation;

	[Space]
	public Alignement alignement;
	public bool resilient;

	public WanderBehaviour wanderBehaviour;
	public string idleStateName = "none";
	public float cutBehaviourMultiplier = 2;
	public List<AutonomousBehaviour> behaviours = new List<AutonomousBehaviour>();
	public List<PassiveBehaviour> passiveBehaviour = new List<PassiveBehaviour>();
	#endregion

	#region Score
	[Space]
	[Header("Score")]

	public bool uncutPenalty;
	public bool uncookedPenalty;
	#endregion

}

/// <summary>
/// One attach-point pair for the uncut shape and one for the cut shape.
/// </summary>
[System.Serializable]
public class ArmsAttachPoint
{
	public ArmAttachPoint uncutPositions;
	public ArmAttachPoint cutPositions;
}

/// <summary>
/// Left and right arm attach positions for one shape.
/// </summary>
[System.Serializable]
public class ArmAttachPoint
{
	public Vector3 leftArmAttachPoint;
	public Vector3 rightArmAttachPoint;
}
