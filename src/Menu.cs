/*
 * Wraps a UI panel whose IsOpen setter activates the object, sets the Animator's IsOpen flag and
 * toggles the CanvasGroup's input, then leaves the object active only when open. Awake stretches
 * the panel and hides it.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    private Animator animator;
    private CanvasGroup canvasGroup;

    /// <summary>
    /// This sets whether or not the menu is open
    /// </summary>
    private bool opened;
    public bool IsOpen
    {
        get
        {
            return opened;
        }

        set
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            if (animator)
            {
                animator.SetBool("IsOpen", value);
            }
            canvasGroup.blocksRaycasts = canvasGroup.interactable = value;
            opened = value;
            gameObject.SetActive(opened);
        }
    }

    private void Awake()
    {
        animator = GetComponent<Animator>();
        canvasGroup = GetComponent<CanvasGroup>();
        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector2 zeroOffset = new Vector2(0f, 0f);
        // Zero offsets make the panel fill its anchors exactly.
        rectTransform.offsetMin = zeroOffset;
        rectTransform.offsetMax = zeroOffset;
        gameObject.SetActive(false);
    }
}
