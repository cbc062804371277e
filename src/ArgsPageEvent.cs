/*
 * Wraps a non-empty string array as a page event; ToString joins the entries with commas.
 */
using System;

public class ArgsPageEvent : IPageEvent
{
	public ArgsPageEvent (string[] args)
	{
		if (args == null || args.Length < 1) {			
			throw new ArgumentException ("中身の無いイベントが飛んできた!", "args");
		}
		this.Args = args;
	}

	public string[] Args { get; private set; }
	
	public override string ToString ()
	{
		return string.Join (",", Args);
	}
}
