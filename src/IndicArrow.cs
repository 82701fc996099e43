/*
 * Turns to face the player in the horizontal plane and bobs its first child up and down.
 */
using UnityEngine;

public class IndicArrow : MonoBehaviour
{
    private Transform transform;
    private Transform child;
    public float distanceMove = 1f;

    private void Awake()
    {
        transform = GetComponent<Transform>();
        child = transform.GetChild(0);
    }

    private void Update()
    {
        Vector3 direction = PlayerMotion.instance.transform.position - transform.position;
        direction.y = 0f;
        transform.rotation = Quaternion.LookRotation(direction);

        // The sine is remapped to 0..1, so the child rises by distanceMove and falls back every 2
        // seconds.
        child.localPosition = Vector3.up * ((Mathf.Sin(Time.time * Mathf.PI) + 1f) * 0.5f) * distanceMove;
    }
}
