/*
 * Moves the player's rigidbody from input and animates carried objects. Update reads the axes,
 * adds a Perlin-noise sway scaled by how loaded the player is, and tilts the load point and camera
 * target. FixedUpdate applies the resulting speeds and yaw. PickUp and Release start coroutines
 * that move the carried object into and out of the load point. The carrying flag halves movement
 * and turning and drives GrabSystem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerMotion : MonoBehaviour
{
    public static PlayerMotion instance;

    [HideInInspector]
    public new Transform transform;
    private float forwardSpeed, lateralSpeed, rotation, camRotation;
    public float motionSpeed = 1f;
    public float rotationSpeed = 1f;
    private new Rigidbody rigidbody;
    private Quaternion startRotation;
    public Vector3 bodyMotion, loadMotion, autoLoadMotion;

    public Transform load;
    public bool carrying;
    /// <summary>
    /// Eases toward 1 while carrying and toward 0 otherwise, scaling the sway.
    /// </summary>
    private float loading;

    public Transform camTarget;

    public float loadInfluence = 1f;

    // Pick-up system
    private Vector3 objToPickStartPos;
    private Quaternion objToPickStartRot;
    private Vector3 placeToReleaseStartPos;
    private Quaternion placeToReleaseStartRot;

    private float alphaPick;

    public float loadVariation = 1f;

    private Transform loadedObject;

    private void Awake()
    {
        instance = this;
        transform = GetComponent<Transform>();
        rigidbody = GetComponent<Rigidbody>();
        // Yaw is applied on top of this starting rotation, so the player's initial facing is kept.
        startRotation = transform.rotation;
    }

    private float NormalizedPerlin(float x, float y)
    {
        // Perlin noise lies roughly in 0..1; this maps it to about -1..1, so 0.75 gives 0.5.
        return (Mathf.PerlinNoise(x, y) - 0.5f) * 2f;
    }

    private void Update()
    {
        if (!GameManager.allowInteraction)
            return;

        // The rate is 2 while carrying and 8 after a release, so the sway fades faster than it
        // builds.
        loading = Mathf.Lerp(loading, carrying ? 1 : 0, (carrying?2:8) * Time.deltaTime );

        bodyMotion = (Input.GetAxis("Horizontal") * Vector3.right + Input.GetAxis("Vertical") * Vector3.forward).normalized;
        loadMotion = Input.GetAxis("LoadH") * Vector3.right + Input.GetAxis("LoadV") * Vector3.forward;

        autoLoadMotion = (Vector3.forward * NormalizedPerlin(Time.time * loadVariation, 0) * 0.7f + Vector3.right * NormalizedPerlin(0, Time.time * loadVariation)) * loading;
        // During pickup alphaPick runs from 0 to 1, so the push starts straight backward by the
        // loading amount and blends into the sway.
        autoLoadMotion = Vector3.Lerp(-Vector3.forward * loading, autoLoadMotion, alphaPick);

        Debug.DrawLine(transform.position, transform.position + autoLoadMotion);

        forwardSpeed = bodyMotion.z + autoLoadMotion.z * loadInfluence;
        lateralSpeed = bodyMotion.x + autoLoadMotion.x * loadInfluence;

        // Mouse X
        load.localRotation = Quaternion.AngleAxis(autoLoadMotion.x * -40f, Vector3.forward) * Quaternion.AngleAxis(autoLoadMotion.z * 30f, Vector3.right);
        rotation += Input.GetAxis("Mouse X") * rotationSpeed * (carrying ? 1 : 2);

        // Mouse Y
        camRotation += Input.GetAxis("Mouse Y") * 1.8f;
        camRotation = Mathf.Clamp(camRotation, -25 , 30 );

        camTarget.localRotation = Quaternion.AngleAxis(camRotation, -Vector3.right);

        if(loadedObject != null)
        {
            // Uses the start pose saved by PickUp; after pickup alphaPick stays 1, so the object
            // keeps following the load point.
            loadedObject.position = Vector3.Lerp(objToPickStartPos, load.position, Mathf.SmoothStep(0f, 1f, alphaPick));
            loadedObject.rotation = Quaternion.Lerp(objToPickStartRot, load.rotation, Mathf.SmoothStep(0f, 1f, alphaPick));
        }
    }

    private void FixedUpdate()
    {
        if (!GameManager.allowInteraction)
            return;

        // With full forward input, motionSpeed 1 and nothing carried, the sway is zero and the
        // player moves 2 units per second.
        Vector3 motion = (transform.right * lateralSpeed + transform.forward * forwardSpeed) * motionSpeed * (carrying ? 1 : 2);

        rigidbody.MovePosition(transform.position + motion * Time.fixedDeltaTime);
        rigidbody.MoveRotation(startRotation * Quaternion.AngleAxis(rotation, Vector3.up));
    }

    public bool PickUp(Transform objToPick)
    {
        // Only one object can be carried; a second pick returns false and the caller keeps its
        // object.
        if(loadedObject != null) return false;

        loadedObject = objToPick;
        objToPickStartPos = objToPick.position;
        objToPickStartRot = objToPick.rotation;

        StartCoroutine(PickAnimation());
        carrying = true;
        return true;
    }

    IEnumerator PickAnimation()
    {
        alphaPick = 0f;
        while(alphaPick < 1f)
        {
            alphaPick += Time.deltaTime / 0.8f;
            yield return null;
        }
        alphaPick = 1f;
    }

    /// <summary>
    /// loadedObject stays set until this loop ends, so PickUp refuses new objects until the release
    /// animation finishes.
    /// </summary>
    IEnumerator ReleaseAnimation()
    {
        float alphaRelease = 0f;
        while (alphaRelease < 1f)
        {
            alphaRelease += Time.deltaTime / 0.8f;

            // Clamp 0 ~ 1
            alphaRelease = Mathf.Clamp01(alphaRelease);

            yield return null;

            // Reads the load point each frame, so the object starts from the player's moving hands
            // and settles on the place pose.
            loadedObject.position = Vector3.Lerp(load.position, placeToReleaseStartPos, Mathf.SmoothStep(0f, 1f, alphaRelease));
            loadedObject.rotation = Quaternion.Lerp(load.rotation, placeToReleaseStartRot, Mathf.SmoothStep(0f, 1f, alphaRelease));
        }

		// Loaded object  
		loadedObject = null;
    }

    public bool Release(Transform place, ref Transform objectToTake)
    {
        if(loadedObject != null)
        {
            placeToReleaseStartPos = place.position;
            placeToReleaseStartRot = place.rotation;

            objectToTake = loadedObject;
            carrying = false;
            StartCoroutine(ReleaseAnimation());

            return true;
        }

        return false;
    }
}
