/*
 * Pulls both hands onto two target transforms with inverse kinematics while the player carries
 * something. Update ramps a weight from 0 to 1 over grabTime seconds, following
 * PlayerMotion.instance.carrying, and OnAnimatorIK applies that weight.
 */
using UnityEngine;

public class GrabSystem : MonoBehaviour
{
    private Animator animator;
    public Transform objLeftHand;
    public Transform objRightHand;
    private float grabTime = 0.5f;
    private float alpha;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void Update()
    {
        if(PlayerMotion.instance.carrying)
        {
            alpha += Time.deltaTime / grabTime;
        }
        else
        {
            alpha -= Time.deltaTime / grabTime;
        }

        // Clamping stops the weight from overshooting, so a release starts the fade-out at once.
        alpha = Mathf.Clamp01(alpha);
    }

    /// <summary>
    /// Called by the Animator on its IK pass; SmoothStep eases the linear weight, so the hands
    /// start and stop moving slowly.
    /// </summary>
    private void OnAnimatorIK(int layerIndex)
    {
        // Left hand
        animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, Mathf.SmoothStep(0f, 1f, alpha));
        animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, Mathf.SmoothStep(0f, 1f, alpha));

        animator.SetIKPosition(AvatarIKGoal.LeftHand, objLeftHand.position);
        animator.SetIKRotation(AvatarIKGoal.LeftHand, objLeftHand.rotation);

        // Right hand
        animator.SetIKPositionWeight(AvatarIKGoal.RightHand, Mathf.SmoothStep(0f, 1f, alpha));
        animator.SetIKRotationWeight(AvatarIKGoal.RightHand, Mathf.SmoothStep(0f, 1f, alpha));

        animator.SetIKPosition(AvatarIKGoal.RightHand, objRightHand.position);
        animator.SetIKRotation(AvatarIKGoal.RightHand, objRightHand.rotation);
    }
}
