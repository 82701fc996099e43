/*
 * Swaps an intact prop for a debris prefab when it is hit hard enough, copying its position,
 * rotation, scale and parent, passing its velocity to the pieces and its chosen material to the
 * debris's DebrisPersonalization, then subtracting 250 points. Awake picks the material, rotation
 * and scale once, and OnCollisionEnter calls Substitute.
 */
using UnityEngine;

public class BreakableObject : MonoBehaviour {
	/// <summary>
	/// Static, so one threshold, in world units per second, is shared by every breakable object.
	/// </summary>
	public static float breakSpeed = 2f;
	public Material[] possibleMaterials;

	private Transform transform;
	private Rigidbody rigidbody;
	public Transform breakPrefab;
	public int personalizationMatIndex;
	public bool randomizeRotation;
	public bool randomizeScale;
    private int selectedMatIndex;
    private bool broken;

    private void SetMat(Renderer renderer, int index, Material matToSet)
	{
        Material[] materials = renderer.sharedMaterials;
        // The slot written is always personalizationMatIndex, so that index must exist in the
        // renderer's material array.
        materials[personalizationMatIndex] = matToSet;
        GetComponent<Renderer>().sharedMaterials = materials;
	}

    private void Awake()
    {
        transform = GetComponent<Transform>();
        rigidbody = GetComponent<Rigidbody>();

        rigidbody.Sleep();

        // Needs at least two materials; with one or none the prefab's own material stays and
        // Substitute skips personalization as well.
        if(possibleMaterials != null && possibleMaterials.Length > 1)
        {
            // The integer Random.Range excludes its upper bound, so three materials give index 0,
            // 1 or 2.
            selectedMatIndex = Random.Range(0, possibleMaterials.Length);
            SetMat(GetComponent<Renderer>(), personalizationMatIndex, possibleMaterials[selectedMatIndex]);
        }

        if(randomizeRotation)
        {
            transform.localRotation = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up) * transform.localRotation;
        }

        if(randomizeScale)
        {
            transform.localScale = transform.localScale * Random.Range(0.8f, 1.2f);
        }
    }

	private void OnCollisionEnter(Collision collision)
	{
		// Only impacts with a relative speed above breakSpeed (2 by default) break the object, and
		// only once, as the destroy waits for the end of the frame.
		if(!broken && collision.relativeVelocity.magnitude > breakSpeed)
		{
			broken = true;
			Substitute(breakPrefab);
		}
	}

	private void Substitute(Transform objectToInstantiate)
	{
		Transform newTransform = (Transform)Instantiate(objectToInstantiate);
		newTransform.position = transform.position;
		newTransform.rotation = transform.rotation;
		newTransform.localScale = transform.localScale;
		newTransform.parent = transform.parent;

		for(int i = 0; i < newTransform.childCount; i ++)
		{
			// Each direct child of the debris takes the whole object's velocity, so the pieces
			// keep its motion; every child needs a Rigidbody.
			newTransform.GetChild(i).GetComponent<Rigidbody>().velocity = rigidbody.velocity;
		}

        if(possibleMaterials != null && possibleMaterials.Length > 1)
        {
            newTransform.GetComponent<DebrisPersonalization>().Personalize(possibleMaterials[selectedMatIndex]);
        }

        // Destroy takes effect at the end of the frame, so the score change below still runs.
        Destroy(transform.gameObject);

		if(ScoreManager.instance)
		{
			ScoreManager.instance.Add(-250);
		}
	}
}
