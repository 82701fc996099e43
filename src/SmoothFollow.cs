/*
 * Follows a target transform. In the editor it snaps to the target; in play it moves three times
 * the frame time of the way toward it each frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SmoothFollow : MonoBehaviour
{
	private Transform transform;
	public Transform target;

	private void Awake()
	{
		transform = GetComponent<Transform>();
	}

	private void Update()
	{
		if(target)
		{
			if(Application.isPlaying)
			{
				transform.position = Vector3.Lerp(transform.position, target.position, Time.deltaTime * 3f);
				transform.rotation = Quaternion.Lerp(transform.rotation, target.rotation, Time.deltaTime * 3f);
			}
			else
			{
				transform.position = target.position;
				transform.rotation = target.rotation;
			}
		}
	}
}
