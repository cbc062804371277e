/*
 * Chapter title screen: Setup writes the number and title text and stores a callback;
 * OnScreenClick calls that callback without a null check, so Setup must come first.
 */
using UnityEngine;


public class UIPageChapterTitle : MonoBehaviour
{
    [SerializeField]
    private UILabel chapterNumberLabel;

    [SerializeField]
    private UILabel chapterTitleLabel;

    private System.Action onScreenClick;
    
    public void Setup(string chapterNumber, string chapterTitle, System.Action onScreenClick)
    {
        this.onScreenClick = onScreenClick;
        this.chapterNumberLabel.text = chapterNumber;
        this.chapterTitleLabel.text = chapterTitle;
    }

    public void OnScreenClick()
    {
        this.onScreenClick();
    }
}
