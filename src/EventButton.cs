/*
 * Posts each click to MainCtrl as an ArgsPageEvent carrying the serialized args. SetArgs stores
 * the given array reference, so later edits to that array show up on the next click.
 */
using UnityEngine;

public class EventButton : MonoBehaviour
{
	[SerializeField]
	private string[] args;

	public void OnClick()
	{
		ArgsPageEvent ev = new ArgsPageEvent(args);
		MainCtrl.PostEvents(ev);
	}

	public void SetArgs(string[] args)
	{
		this.args = args;
	}
}
