/*
 * On click, opens the label link under the last UI camera hit, if there is one.
 */
using UnityEngine;

public class OpenURLOnClick : MonoBehaviour
{
	void OnClick ()
	{
		var label = GetComponent<UILabel> ();
		if (!label)
			return;
		
		var url = label.GetUrlAtPosition (UICamera.lastHit.point);
		if (!string.IsNullOrEmpty (url)) {
			Application.OpenURL (url);
		}
	}
}
