/*
 * Adjusts layout once in Awake for the screen's aspect ratio against a 9:16 design, widening rects
 * proportionally and enlarging the board and buttons on wider screens.
 */
using UnityEngine;

public class MultiResolutionHelper : MonoBehaviour
{
    public float currentRatio;
    /// <summary>
    /// 9/16f is float division, 0.5625; integer 9/16 would be 0.
    /// </summary>
    public float designRatio = 9/16f;

	[Space]
	public RectTransform mainGameRect;
    public RectTransform board;
    public RectTransform topUIRect;
    public RectTransform shopBtnRect;
    public RectTransform optionBtnRect;

	[Space]
	public RectTransform mainMenuScrollRect;

	void Awake()
	{
		currentRatio = Camera.main.aspect;
		Setup();
	}

	public void Setup()
	{
		// Width scales by currentRatio / designRatio: at 3:4, 0.75 / 0.5625 ≈ 1.333, so a 600-wide
		// rect becomes 800.
		mainGameRect.sizeDelta = new Vector2(mainGameRect.sizeDelta.x * (currentRatio / designRatio), mainGameRect.sizeDelta.y);
		if (currentRatio >= 2f/3)
		{
			board.transform.localScale = Vector3.one * 1.05f;
			board.anchoredPosition = new Vector2(board.anchoredPosition.x, board.anchoredPosition.y + 10);
			topUIRect.sizeDelta = new Vector2(topUIRect.sizeDelta.x * 1 , topUIRect.sizeDelta.y);
			
		}

		// Strictly greater than 2/3, so an exact 2:3 screen gets the board change above but not
		// the wider buttons.
		if (currentRatio > 2f / 3)
		{
			shopBtnRect.sizeDelta = new Vector2(shopBtnRect.sizeDelta.x * 1.39f, shopBtnRect.sizeDelta.y);

			optionBtnRect.sizeDelta = new Vector2(optionBtnRect.sizeDelta.x * 1.37f, optionBtnRect.sizeDelta.y);
		}

		mainMenuScrollRect.sizeDelta = new Vector2(mainMenuScrollRect.sizeDelta.x * (currentRatio / designRatio), mainMenuScrollRect.sizeDelta.y);
	}
}
