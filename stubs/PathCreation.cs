// Stand-in for PathCreation's example PathFollower (PathCreation.Examples): the laser's target follower, which the
// game only turns off and on; it keeps its place (no path to follow here).
using UnityEngine;

namespace PathCreation.Examples
{
    public class PathFollower : MonoBehaviour { }
}
