/*
 * One star slot for a quest condition, with an optional star-and-coin animation. Setup writes the
 * condition text and the star state and marks the slot as set up; Start hides everything in slots
 * never set up. StartAnimation stores the durations and calls _StartAnimation by name after a
 * delay. That method tweens animationStar to its local origin and then runs OnMoveEnd, which shows
 * the cleared star and bounces the coin in. EndAnimation skips straight to that final state
 * without sound.
 */
using UnityEngine;

public class UIPageQuestIncentiveStar : MonoBehaviour 
{
    // 星
    [SerializeField]
    private GameObject clearedStar;

    [SerializeField]
    private GameObject notClearedStar;

    [SerializeField]
    private GameObject coin;

    // クリア条件
    [SerializeField]
    private UILabel conditionText;

    // 星移動アニメーション
    [SerializeField]
    private GameObject animationStar;
    
    private string animationStarName;
    private float starMoveDuration;
    private float coinScaleupDuration;
    private bool isSoundPlay = false;

    /// <summary>
    /// Start reads this flag, so Setup must run before Start for the slot to show its contents.
    /// </summary>
    private bool isSetUped = false;

    [SerializeField]
    private UISprite activeBG;

    [SerializeField]
    private UISprite emptyBG;
    
    void Start()
    {
        if (isSetUped == false)
        {
            clearedStar.SetActive(false);
            notClearedStar.SetActive(false);
            coin.SetActive(false);
            conditionText.gameObject.SetActive(false);
            activeBG.gameObject.SetActive(false);
        }
        else
        {
            emptyBG.gameObject.SetActive(false);
        }
    }

    public void Setup(bool showClearedStar, bool showCoin, string incentiveConditionText)
    {
        conditionText.text = incentiveConditionText;
        clearedStar.SetActive(showClearedStar);
        coin.SetActive(showCoin);
        notClearedStar.SetActive(!showClearedStar);

        isSetUped = true;
    }

    public void StartAnimation(float startDelay, float starMoveDuration, float coinScaleupDuration)
    {
        // Only the animated path turns sound on; EndAnimation turns it off before reaching the
        // same end step.
        isSoundPlay = true;
        this.starMoveDuration = starMoveDuration;
        this.coinScaleupDuration = coinScaleupDuration;
        // Invoke looks the method up by its name string, so renaming _StartAnimation stops the
        // animation from starting.
        Invoke("_StartAnimation", startDelay);
    }
    
    public void EndAnimation()
    {
        animationStar.SetActive(true);        
        // Snaps the star to the tween's end point, so the skipped path looks like a finished move.
        animationStar.transform.localPosition = Vector3.zero;
        isSoundPlay = false;
        OnMoveEnd();
    }

    private void _StartAnimation()
    {
        animationStar.SetActive(true);
        LeanTween.moveLocal(animationStar, Vector3.zero, starMoveDuration).setEase(LeanTweenType.easeInQuad)
                .setOnComplete(OnMoveEnd);
    }

    private void OnMoveEnd()
    {
        // Passing true also finds inactive child sprites, so every sprite under the moving star
        // gets hidden.
        UISprite[] sprite = animationStar.GetComponentsInChildren<UISprite>(true);
        for (int i = 0; i < sprite.Length; i++)
        {
            sprite[i].gameObject.SetActive(false);
        }
        notClearedStar.SetActive(false);
        clearedStar.SetActive(true);
        // The coin grows from scale zero to one over coinScaleupDuration with a bounce ease.
        coin.transform.localScale = Vector3.zero;
        coin.SetActive(true);
        if (isSoundPlay)
        {
            AudioPlayer.GetInstance().PlaySE(SeType.SeResultStar);
        }

        LeanTween.scale(coin, Vector3.one, coinScaleupDuration).setEase(LeanTweenType.easeOutBounce);
    }
}
