/*
 * Plays a looping sequence of face textures: OnValidate lays the frames end to end, and
 * GetFaceTexture maps the time plus an offset into that loop.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New FaceAnimation", menuName = "SkewIt/Face Animation")]
public class FaceAnimation : ScriptableObject {
    public List<FaceFrame> frames = new List<FaceFrame>();

    public float duration;

    private float timeCache;

	#region Public methods
	public Texture GetFaceTexture(float offset) {
        // Frame durations of 0.2 and 0.3 give start times of 0 and 0.2 and a duration of 0.5; time
        // 1.3 wraps to 0.3, and the backward scan returns frame 1.
        timeCache = Mathf.Repeat(Time.time + offset, duration);
		for (int i = frames.Count - 1; i >= 0; i--) {
			if (timeCache >= frames[i].time) {
				return frames[i].texture;
			}
		}
        Debug.Log("Failed getting face texture");
		return frames[0].texture;
	}
	#endregion


	#region Unity events
	private void OnValidate() {
        duration = 0;
		for (int i = 0; i < frames.Count; i++) {
			frames[i].time = duration;
			duration += frames[i].duration;
		}
	}
	#endregion
}

[System.Serializable]
public class FaceFrame {
    public Texture texture;
    public float duration;
    public float time;
}
