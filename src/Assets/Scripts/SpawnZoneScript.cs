using UnityEngine;

public class SpawnZoneScript : MonoBehaviour
{
    // Size of the zone's area, centered on the zone
    public Vector3 size;

    /// <summary>
    /// Only x and z are random, spanning size around the centre. The point keeps the zone's height.
    /// </summary>
    public Vector3 GetRandomPointOnMesh()
    {
        return new Vector3(
            transform.position.x + Random.Range(-size.x / 2, size.x / 2),
            transform.position.y,
            transform.position.z + Random.Range(-size.z / 2, size.z / 2));
    }
}
