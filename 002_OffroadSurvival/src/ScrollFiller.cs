/*
 * Keeps an image's fill level at the centre of the scrollbar handle. The margin at each end is
 * half the handle's height as a share of the filler's height, and the fill is refreshed when
 * enabled and through OnHandlerMove.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollFiller : MonoBehaviour
{
    [SerializeField] private Image filler;
    [SerializeField] private Scrollbar scrollbar;
    
    private float handlerDelta;

    private void OnEnable()
    {
        handlerDelta = scrollbar.handleRect.rect.height / filler.rectTransform.rect.height / 2f;
        FillScroll();
    }

    public void OnHandlerMove()
    {
        FillScroll();
    }

    private void FillScroll()
    {
        // Example: a 40-unit handle on a 400-unit filler gives a delta of 0.05. A value of 0.5
        // then fills 0.05 + 0.5 × 0.9 = 0.5.
        filler.fillAmount = handlerDelta + (1f - scrollbar.value) * (1f - handlerDelta * 2f);
    }
}
