/*
 * Contract for objects that react to short or long frobs and can allow or disallow other
 * frobbables.
 */
using UnityEngine;

public interface IFrobbable
{
	void DoFrobbedAction(GameObject frobbedBy);
	void DoLongFrobbedAction(GameObject frobbedBy);
	
	void AllowFrob(IFrobbable frobbable);
	void DisallowFrob(IFrobbable frobbable);
	
}
