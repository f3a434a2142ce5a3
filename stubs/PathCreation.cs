// Stand-in for PathCreation's example PathFollower (PathCreation.Examples): while enabled, moves its object at a speed
// along a looped path of points (the laser's target, which the laser stops while it fires).
using UnityEngine;

namespace PathCreation.Examples
{
    public class PathFollower : MonoBehaviour
    {
        public Vector3[] path;
        public float speed;
        float distanceTravelled;

        void Update()
        {
            float length = 0f;
            for (int i = 0; i < path.Length; i++) length += Vector3.Distance(path[i], path[(i + 1) % path.Length]);
            if (length <= 0f) return;
            distanceTravelled += speed * Time.deltaTime;
            float d = Mathf.Repeat(distanceTravelled, length);
            for (int i = 0; i < path.Length; i++)
            {
                Vector3 from = path[i], to = path[(i + 1) % path.Length];
                float segment = Vector3.Distance(from, to);
                if (d <= segment && segment > 0f)
                {
                    transform.position = Vector3.Lerp(from, to, d / segment);
                    return;
                }
                d -= segment;
            }
        }
    }
}
