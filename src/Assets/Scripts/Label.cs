using UnityEngine;

// A score label of the scoring phase, pooled and hidden by the ScoreManager
public class Label : MonoBehaviour
{
}
