/*
 * Every 5 to 19 whole seconds, crossfades the Animator to a random clip from the list, chosen by
 * clip name.
 */
using UnityEngine;

public class Gestures : MonoBehaviour {
	public AnimationClip[] animations;
	private Animator animator;
	private int lastAnimation = -1;
	private float timer = 5f;

	private void Awake()
	{
		animator = GetComponent<Animator>();
		timer = Random.Range(5, 20);
	}

	private void Update()
	{
		timer -= Time.deltaTime;

		if(timer < 0f)
		{
			timer = Random.Range(5, 20);
			RandomGestures();
		}
	}

	private void RandomGestures()
	{
		if(animations != null && animations.Length > 0)
		{
			int animLength = animations.Length;
			int randomValue = Random.Range(0, animLength);

			if(randomValue == lastAnimation)
			{
				// A repeated pick is pushed one forward: with three clips and last 2, a roll of 2
				// becomes 3, which the modulo wraps to 0.
				randomValue ++;
			}

			lastAnimation = randomValue % animLength;
			animator.CrossFade(animations[randomValue % animLength].name, 0.25f);
		}
	}
}
