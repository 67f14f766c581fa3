/*
 * Shows or hides a tutorial Text by turning its GameObject on or off and fading the text alpha to
 * 0.75 or 0 over 0.3 seconds.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameplayTutorialText : MonoBehaviour
{
    [SerializeField]
    private Text text;
    private bool shown = false;

    private List<Color> colors;

    public void Show()
    {
        gameObject.SetActive(true);
        text.DOFade(0.75f, 0.3f);
    }

    public void Hide()
    {
        text.DOFade(0, 0.3f);
        gameObject.SetActive(false);
    }
}
