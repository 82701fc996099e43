/*
 * A static instance that holds the score and animates its display. Add changes score at once,
 * counts visualizedScore toward it in a coroutine, and for losses floats a fading minus label.
 * FixedUpdate copies the shown value into the text. Add ignores changes while blockScore is set or
 * the object is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager instance;
    public int score;
    public int visualizedScore;

    public Text scoreText;
	public Text minusText;
	private RectTransform minusTransform;
	private CanvasGroup minusCanvas;
	private Vector3 startPositionMinusText;

	public bool blockScore;

	Coroutine minusAnim;
	Coroutine cashAnim;

    private void Awake()
    {
		minusTransform = minusText.GetComponent<RectTransform>();
		minusCanvas = minusText.GetComponent<CanvasGroup>();
		startPositionMinusText = minusTransform.localPosition;

        instance = this;
    }

    private void FixedUpdate()
    {
        scoreText.text = visualizedScore.ToString();
    }

    public void Add( int value , float delay = 0f)
    {
		if(blockScore || !gameObject.activeSelf) return;

        score += value;
        // A new score restarts the count from the figure shown, instead of racing the last one.
        if(cashAnim != null) StopCoroutine(cashAnim);
        cashAnim = StartCoroutine(SetCashAnim( value, delay ));

		if(value < 0)
		{
			if(minusAnim != null) StopCoroutine(minusAnim);
			minusAnim = StartCoroutine(MinusTextAnim(value));
		}
    }

    IEnumerator SetCashAnim(int value, float delay = 0f)
    {
        int startValue = visualizedScore;
        int endValue = score;

        yield return new WaitForSeconds(delay);

        float wait = 0.01f;
        // Each step is a fifteenth of the gap and each wait is 20% longer than the last, so 0 to
        // 1000 shows 0, 67, 133 and so on; the sign of value picks the loop direction.
        for(float i = startValue; (value > 0) ? i < endValue : i > endValue; )
        {
            visualizedScore = Mathf.RoundToInt(i);
            
            yield return new WaitForSeconds(wait);
            wait *= 1.2f;
            i += (endValue - startValue) / 15f;
        }
        visualizedScore = endValue;
    }

	IEnumerator MinusTextAnim(int val)
	{
		float duration = 2f;
		float distance = 60f;
		float alpha = 0f;

		minusText.text = val.ToString();
		minusTransform.localPosition = startPositionMinusText;

		while(alpha < 1f)
		{
			alpha += Time.deltaTime / duration;
			// The label drifts 60 units down over 2 seconds while fading out.
			minusTransform.localPosition = Vector3.Lerp(startPositionMinusText, startPositionMinusText + Vector3.down * distance, GetFastSlow(alpha));
			minusCanvas.alpha = 1f - GetFastSlow(alpha);
			yield return null;
		}
	}

	private float GetFastSlow(float value)
	{
		// Ease-out curve: 0 maps to 0, 0.5 to 0.75 and 1 to 1, so the motion starts fast and
		// slows.
		return 1f - Mathf.Pow(value - 1f, 2);
	}
}
