/*
 * Page indicator dot that shows exactly one of its active and inactive sprites.
 */
using UnityEngine;

public class UIPageDot : MonoBehaviour
{
    [SerializeField] private UISprite activeSprite;
    [SerializeField] private UISprite deActiveSprite;

    public void Setup(bool isActive)
    {
        this.activeSprite.gameObject.SetActive(isActive);
        this.deActiveSprite.gameObject.SetActive(!isActive);
    }
}
