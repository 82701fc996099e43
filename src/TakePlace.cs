/*
 * A trigger spot that acts once the player collider named "Porter" is inside, on an E press, or
 * every frame when autoRelease or autoPick is set. If it holds an object, it hands it to the
 * player and allows release at placeToActive. A spot with nothing to give and release allowed
 * takes the carried object, marks itself isPlaced and adds 1000 points.
 */
using UnityEngine;

public class TakePlace : MonoBehaviour
{
    public static TakePlace activePlace = null;
    private bool allowRelease;
	private bool activable;

	public Transform objectToPick;
	public Transform place;
	public TakePlace placeToActive;
	[HideInInspector]
	public bool isPlaced;

	public bool autoRelease;

	public GameObject objectToHide;
	public GameObject objectToActivate;

    public bool autoPick = false;

    private void Update()
	{
		// In the editor, the U key marks the spot placed without playing.
		if(Application.isEditor && Input.GetKeyDown(KeyCode.U))
		{
			isPlaced = true;
		}

		if(!isPlaced && activable)
		{
            if ( Input.GetKeyDown(KeyCode.E) || autoRelease || autoPick )
            {
                if (objectToPick != null)
                {
                    if (PlayerMotion.instance.PickUp(objectToPick))
                    {
                        objectToPick = null;
                        // activePlace points at this source spot until a release clears it.
                        if (placeToActive) { placeToActive.allowRelease = true; activePlace = this; }
                        if (objectToHide) objectToHide.SetActive(false);
                        if (objectToActivate) objectToActivate.SetActive(true);
                    }
                }
                else if (objectToPick == null && allowRelease)
                {
                    PlayerMotion.instance.Release(place, ref objectToPick);
                    isPlaced = true;
                    activePlace = null;

                    ScoreManager.instance.Add(1000);

                    if (objectToHide) objectToHide.SetActive(false);
                    if (objectToActivate) objectToActivate.SetActive(true);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if(collider.name == "Porter")
            activable = true;
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.name == "Porter")
            activable = false;
    }
}
