/*
 * Holds the template objects that UIDialog clones to build message lines: a per-line table, a text
 * label, and gold and purchased-coin icons. They are set in the Inspector and exposed through
 * read-only getters.
 */
using UnityEngine;

public class UIDialogBaseObjects : MonoBehaviour
{
	[SerializeField]
	private UITable messageParentTableBase;

	[SerializeField]
	private UILabel messageLabelBase;

	[SerializeField]
	private GameObject goldIconBase;

	[SerializeField]
	private GameObject purchasedCoinIconBase;

	public UITable MessageParentTableBase
	{
		get
		{
			return this.messageParentTableBase;
		}
	}

	public UILabel MessageLabelBase
	{
		get
		{
			return this.messageLabelBase;
		}
	}

	public GameObject GoldIconBase
	{
		get
		{
			return this.goldIconBase;
		}
	}

	public GameObject PurchasedCoinIconBase
	{
		get
		{
			return this.purchasedCoinIconBase;
		}
	}
}
