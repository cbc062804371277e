/*
 * Matches an ArgsPageEvent by name and exact argument count: Args[0] must equal the name and
 * exactly paramsCount further entries must follow, which are then copied out; the two short
 * overloads fix that count at zero and one.
 */
using System;

public static class ArgsPageEventParser
{
	public static bool Parse (IPageEvent pageEvent, string name)
	{
		string[] empty;
		return Parse (pageEvent, name, out empty, 0);
	}

	public static bool Parse (IPageEvent pageEvent, string name, out string outParam)
	{
		string[] outParams;
		var parsed = Parse (pageEvent, name, out outParams, 1);
		
		outParam = parsed ? outParams [0] : null;
		
		return parsed;
	}
	
	public static bool Parse (IPageEvent pageEvent, string name, out string[] outParams, int paramsCount)
	{
		outParams = null;
		
		var eventDef = pageEvent as ArgsPageEvent;
		if (eventDef == null) {
			return false;
		}
		if (eventDef.Args.Length != 1 + paramsCount) {
			return false;
		}
		if (name != eventDef.Args [0]) {
			return false;
		}
		
		outParams = new string[paramsCount];
		Array.Copy (eventDef.Args, 1, outParams, 0, paramsCount);
		return true;
	}
}
