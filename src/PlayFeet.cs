/*
 * Asks WalkSystem to play a footstep whenever this trigger touches a collider on the Ground layer.
 */
using UnityEngine;

public class PlayFeet : MonoBehaviour
{
    private int layer;

	// Use this for initialization
	private void Start ()
    {
        layer = LayerMask.NameToLayer("Ground");
	}

    private void OnTriggerEnter(Collider collider)
    {
        if( collider.gameObject.layer == layer)
        {
            WalkSystem.instance.PlayFeetSoundExt();
        }
    }
}
