/*
 * Procedurally steps a character's feet in Unity. Each frame, Update works out the root's velocity
 * from its change in position, moves feetRef ahead along the flat velocity, and runs down a step
 * timer whose period shortens as speed rises. When the timer expires and no step is running, the
 * SetSmoothTransform coroutine moves whichever foot is furthest from its objLeftFoot/objRightFoot
 * goal in an arc and eases the leaning value toward that side. OnAnimatorIK pins the animator's
 * feet to leftFoot and rightFoot, weighted by alpha, which blends toward 1 while
 * PlayerMotion.instance.carrying is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WalkSystem : MonoBehaviour
{
	private void Awake()
	{
		WalkSystem.instance = this;
		this.animator = base.GetComponent<Animator>();
		this.audio = base.GetComponent<AudioSource>();
	}

	public void PlayFeetSoundExt()
	{
		// Mirrors the alpha > 0.5 check in SetSmoothTransform, so each footstep plays from one
		// path only; at exactly 0.5 neither path plays.
		if (this.alpha < 0.5f)
		{
			this.PlayFeetSound();
		}
	}

	private void PlayFeetSound()
	{
		this.audio.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		this.audio.PlayOneShot(this.footClips[UnityEngine.Random.Range(0, this.footClips.Length)]);
	}

	private void Update()
	{
		// Blends in at rate 2 and out at rate 8, so IK lets go of the feet faster than it takes
		// hold.
		this.alpha = Mathf.Lerp(this.alpha, PlayerMotion.instance.carrying ? 1f : 0f, (PlayerMotion.instance.carrying ? 2 : 8) * Time.deltaTime);
		Vector3 velocity = (this.root.position - this.oldPosition) / Time.deltaTime;
		this.oldPosition = this.root.position;
		Vector3 flatVelocity = velocity;
		flatVelocity.y = 0f;
		// The flat speed is capped at 1.5, so a speed of 3 places feetRef 1.5 × speedFeetInfluence
		// ahead of the root.
		Vector3 position = this.root.position + flatVelocity.normalized * Mathf.Clamp(flatVelocity.magnitude, 0f, 1.5f) * this.speedFeetInfluence;
		position.y = this.root.position.y;
		this.feetRef.position = position;
		// Step period falls with speed: 1 unit/s gives 0.55 − 0.16 = 0.39 s, and from about 2.7
		// units/s it stays at 0.12 s.
		this.updateTime = Mathf.Clamp(this.stepTimeSlope * velocity.magnitude + this.stepTimeOffset, 0.12f, 0.55f);
		if (this.updateTime < 0f)
		{
			this.updateTime = 0.01f;
		}
		// The timer drains by 1 every updateTime seconds; if a step is still running, it keeps
		// going negative, so the next step starts as soon as the current one ends.
		this.timer -= Time.deltaTime / this.updateTime;
		if (this.timer < 0f && !this.inFootChange)
		{
			this.timer = 1f;
			float leftDistance = this.CalcDistance(this.leftFoot, this.objLeftFoot);
			float rightDistance = this.CalcDistance(this.rightFoot, this.objRightFoot);
			// The score counts 0.12 units of offset alone as 0.2 × 0.3 = 0.06, which is over 0.05
			// and triggers a step.
			if (leftDistance > 0.05f || rightDistance > 0.05f)
			{
				if (leftDistance > rightDistance)
				{
					base.StartCoroutine(this.SetSmoothTransform(this.leftFoot, this.objLeftFoot.position, this.objLeftFoot.rotation, -1f));
				}
				else
				{
					base.StartCoroutine(this.SetSmoothTransform(this.rightFoot, this.objRightFoot.position, this.objRightFoot.rotation, 1f));
				}
			}
			else
			{
				// With a null source no foot moves; the coroutine only eases leaning back to 0.
				base.StartCoroutine(this.SetSmoothTransform(null, this.objRightFoot.position, this.objRightFoot.rotation, 0f));
			}
		}
		// Equals |v|·cosθ·|cosθ|, so the sign follows the direction: 2 units/s straight back gives
		// −2, and 2 units/s at 45° gives 1.
		this.forwardSpeed = Mathf.Lerp(this.forwardSpeed, Vector3.Project(velocity, this.root.forward).magnitude * Vector3.Dot(velocity.normalized, this.root.forward.normalized), Time.deltaTime * 5f);
		this.lateralSpeed = Mathf.Lerp(this.lateralSpeed, Vector3.Project(velocity, -this.root.right).magnitude * Vector3.Dot(velocity.normalized, -this.root.right.normalized), Time.deltaTime * 5f);
		this.speed = Mathf.Lerp(this.speed, velocity.magnitude, Time.deltaTime * 5f);
		this.animator.SetFloat("ForwardSpeed", this.forwardSpeed);
		this.animator.SetFloat("LateralSpeed", this.lateralSpeed);
		this.animator.SetFloat("Speed", this.speed);
	}

	private IEnumerator SetSmoothTransform(Transform source, Vector3 pos, Quaternion rot, float leanTarget = 0f)
	{
		this.inFootChange = true;
		float alphaIn = 0f;
		Vector3 startPos = pos;
		Quaternion startRot = rot;
		if (source)
		{
			startPos = source.position;
			startRot = source.rotation;
		}
		float startLean = this.leaning;
		while (alphaIn < 1f)
		{
			if (source)
			{
				// Lifts the foot up to 0.15 units at the midpoint of the step.
				source.position = Vector3.Lerp(startPos, pos, Mathf.SmoothStep(0f, 1f, alphaIn)) + Vector3.up * Mathf.Sin(alphaIn * Mathf.PI) * 0.15f;
				source.rotation = Quaternion.AngleAxis(20f * Mathf.Sin(alphaIn * Mathf.PI), source.right) * Quaternion.Lerp(startRot, rot, Mathf.SmoothStep(0f, 1f, alphaIn));
			}
			this.leaning = Mathf.Lerp(startLean, leanTarget, Mathf.SmoothStep(0f, 1f, alphaIn));
			this.animator.SetFloat("Leaning", this.leaning * this.leanInfluence);
			// A step takes 0.8 of updateTime, so it usually ends before the timer fires again.
			alphaIn += Time.deltaTime / (this.updateTime * 0.8f);
			yield return null;
		}
		if (source)
		{
			source.position = pos;
			source.rotation = rot;
		}
		if (this.alpha > 0.5f)
		{
			this.PlayFeetSound();
		}
		this.inFootChange = false;
	}

	private float CalcDistance(Transform A, Transform B)
	{
		float positionWeight = 0.3f;
		// Scales 0.6 units of offset and 90° of turn each to 1, then weights them 0.3 and 0.7.
		float positionDistance = Vector3.Distance(A.position, B.position) / 0.6f;
		float angleDistance = Quaternion.Angle(A.rotation, B.rotation) / 90f;
		return positionDistance * positionWeight + angleDistance * (1f - positionWeight);
	}

	private void OnAnimatorIK(int layerIndex)
	{
		this.animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, this.alpha);
		this.animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, this.alpha);
		this.animator.SetIKPosition(AvatarIKGoal.LeftFoot, this.leftFoot.position);
		this.animator.SetIKRotation(AvatarIKGoal.LeftFoot, this.leftFoot.rotation);
		this.animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, this.alpha);
		this.animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, this.alpha);
		this.animator.SetIKPosition(AvatarIKGoal.RightFoot, this.rightFoot.position);
		this.animator.SetIKRotation(AvatarIKGoal.RightFoot, this.rightFoot.rotation);
	}

	public static WalkSystem instance;

	public AudioClip[] footClips;

	public Transform root;

	public Transform leftFoot;

	public Transform rightFoot;

	public Transform objLeftFoot;

	public Transform objRightFoot;

	public Transform feetRef;

	private Animator animator;

	public float speedFeetInfluence;

	private Vector3 oldPosition;

	private float leaning;

	private float timer = 1f;

	private float alpha;

	public float updateTime = 0.5f;

	private AudioSource audio;

	private float forwardSpeed;

	private float lateralSpeed;

	private float speed;

	private float stepTimeSlope = -0.16f;

	private float stepTimeOffset = 0.55f;

	public float leanInfluence = 1f;

	private bool inFootChange;
}
