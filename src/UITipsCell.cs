/*
 * Fills one tips cell from a CharacterTipsInfo: the sprite named from its tips_id, plus the name,
 * cv and description labels.
 */
using UnityEngine;

public class UITipsCell : MonoBehaviour
{
    [SerializeField]
    private UISprite tipsSprite;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel cvLabel;

    [SerializeField]
    private UILabel descLabel;

    public void Setup(CharacterTipsInfo info)
    {
        this.tipsSprite.spriteName = NameHelper.GetDownloadTips(info.tips_id);
        this.nameLabel.text = info.name;
        this.cvLabel.text = info.cv_name;
        this.descLabel.text = info.desc;
    }
}
