/*
 * Keeps a pointer marker above a target BattleUnit, textured by whether the target is a player or
 * an enemy unit. Assigning a target shows the object and picks the texture, and assigning null
 * hides it. Each frame the pointer follows the target's top position and clears itself once the
 * target is gone or no longer an effective target.
 */
using UnityEngine;

public class UITargetPointer : MonoBehaviour
{
    [SerializeField] GameObject pointerObject;
  	[SerializeField] Texture2D playerTexture;
  	[SerializeField] Texture2D enemyTexture;

	[SerializeField] BattleUnit _targetBattleUnit;
    private Transform _tran;
	private Renderer _rend;

	/// <summary>
	/// Scales relative to the current scale, so each call for a player shrinks it by another 0.6.
	/// </summary>
	public void Init(bool isPlayer)
	{
	    if (isPlayer)
        {
            pointerObject.transform.localScale = pointerObject.transform.localScale * 0.6f;
        }
	}

    public BattleUnit TargetBattleUnit
	{
	    get { return _targetBattleUnit; }
        set
        {
            _targetBattleUnit = value;
            if (_targetBattleUnit != null)
            {
                gameObject.SetActive(true);
                if (_targetBattleUnit.Type == BattleUnit.UnitType.Player)
                {
                    // Uses the renderer cached in Awake, so the target should not be set before
                    // Awake has run.
                    _rend.material.mainTexture = playerTexture;
                }
                else
                {
                    _rend.material.mainTexture = enemyTexture;
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only toggles the renderer, so the object stays active and keeps tracking while hidden.
    /// </summary>
    public bool Hidden
	{
        get { return !_rend.enabled; }
		set { _rend.enabled = !value; }
	}

    void Awake()
	{
		_tran = transform;
		_rend = pointerObject.renderer;
		// Reading renderer.material gives this renderer its own material instance, so raising the
		// render queue by one affects only this pointer.
		_rend.material.renderQueue++;
	}

    void Update()
    {
		// Unity object truthiness also treats a destroyed unit as absent.
		if (_targetBattleUnit && _targetBattleUnit.IsEffectiveTarget)
        {
			_tran.position = _targetBattleUnit.TopWorldPosition;
        }
        else
        {
            // Clearing the target deactivates the object, which stops further Update calls until a
            // new target is set.
            TargetBattleUnit = null;
        }
    }
}
