/*
 * Sits on debris prefabs: on spawn it plays a random break clip at a random pitch, and Personalize
 * writes the broken object's material into one slot of each listed renderer.
 */
using UnityEngine;

public class DebrisPersonalization : MonoBehaviour
{
    public Renderer[] debrisRenderer;
    public int personalizationMatIndex;
    public AudioClip[] breakClip;

	private void Awake()
	{
        if(breakClip != null && breakClip.Length > 0)
        {
            AudioSource audioSource = GetComponent<AudioSource>();

            audioSource.clip = breakClip[Random.Range(0, breakClip.Length)];
            audioSource.pitch = Random.Range(0.8f, 1.2f);
            audioSource.Play();
        }
	}

    public void Personalize(Material matToSubstitute)
    {
        for(int i = 0; i < debrisRenderer.Length; i ++)
        {
            Material[] materials = debrisRenderer[i].sharedMaterials;
            materials[personalizationMatIndex] = matToSubstitute;
            debrisRenderer[i].sharedMaterials = materials;
        }
        // Removes only this component; the debris object and its sound stay.
        Destroy(this);
    }
}
