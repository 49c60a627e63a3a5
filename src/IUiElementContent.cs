using UnityEngine;


//class that is made to be displayed in a UI element.  Must be a script with a DrawGuiContent() function.
public interface IUiElementContent
{
	/// <summary>
	/// pBounds is the screen rectangle the content must draw within.
	/// </summary>
	void DrawGuiContent(Rect pBounds);
}
