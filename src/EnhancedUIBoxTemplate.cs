/*
 * Draws a nine-slice box with IMGUI. Corners are padding-sized and edge and centre fills span the
 * space between them. A single label holding the title and body then goes inside the padded area.
 * Draw uses GUI calls, so it must run during OnGUI.
 */
using UnityEngine;

public class EnhancedUIBoxTemplate : MonoBehaviour {
	public Texture UpperLeft;
	public Texture UpperFill;
	public Texture UpperRight;
	public Texture LeftFill;
	public Texture CenterFill;
	public Texture RightFill;
	public Texture BottomLeft;
	public Texture BottomFill;
	public Texture BottomRight;

	public float HorizontalPadding;
	public float VerticalPadding;

	public static Rect ComputeInnerBounds(EnhancedUIBoxTemplate template, Rect bounds)
	{
		// Example: bounds (0,0,200,100) with padding 10 and 8 gives (10,8,180,84); bounds smaller
		// than twice the padding give a negative size.
		Rect innerBounds = bounds;
		innerBounds.x += template.HorizontalPadding;
		innerBounds.width -= template.HorizontalPadding * 2f;

		innerBounds.y += template.VerticalPadding;
		innerBounds.height -= template.VerticalPadding * 2f;

		return innerBounds;
	}
	

	public static void Draw(EnhancedUIBoxTemplate template, Rect bounds, string titleText, string bodyText, GUIStyle style)
	{
		// The width left between the two corner columns, shared by the top, centre and bottom
		// fills.
		float centerFillWidth = bounds.width - (template.HorizontalPadding * 2f);

		Rect ul_bounds = new Rect(bounds.xMin, bounds.yMin, template.HorizontalPadding, template.VerticalPadding);
		GUI.DrawTexture(ul_bounds, template.UpperLeft);

		Rect uf_bounds = new Rect(ul_bounds.xMax, bounds.yMin, centerFillWidth, template.VerticalPadding);
		GUI.DrawTexture(uf_bounds, template.UpperFill);

		Rect ur_bounds = new Rect(uf_bounds.xMax, bounds.yMin, template.HorizontalPadding, template.VerticalPadding);
		GUI.DrawTexture(ur_bounds, template.UpperRight);

		// Round UV scale to prevent "seams"
		Rect vert_UVscale = new Rect(0, 0, 1, Mathf.Round((bounds.height - template.VerticalPadding * 2) / template.VerticalPadding));
		Rect lf_bounds = new Rect(bounds.xMin, ul_bounds.yMax, template.HorizontalPadding, bounds.height - template.VerticalPadding * 2);
		GUI.DrawTextureWithTexCoords(lf_bounds, template.LeftFill, vert_UVscale);

		// Fatten out center fill bounds to remove "seams"
		Rect cf_bounds = new Rect(lf_bounds.xMax - 1f, lf_bounds.yMin, centerFillWidth + 2f, lf_bounds.height);
		GUI.DrawTextureWithTexCoords(cf_bounds, template.CenterFill, vert_UVscale);

		Rect rf_bounds = new Rect(cf_bounds.xMax, cf_bounds.yMin, template.HorizontalPadding, lf_bounds.height);
		GUI.DrawTextureWithTexCoords(rf_bounds, template.RightFill, vert_UVscale);

		Rect bot_left_bounds = new Rect(bounds.xMin, bounds.yMax - template.VerticalPadding, template.HorizontalPadding, template.VerticalPadding);
		GUI.DrawTexture(bot_left_bounds, template.BottomLeft);

		Rect bottom_fill_bounds = new Rect(bot_left_bounds.xMax, bot_left_bounds.yMin, centerFillWidth, template.VerticalPadding);
		GUI.DrawTexture(bottom_fill_bounds, template.BottomFill);

		Rect bottom_right_bounds = new Rect(bottom_fill_bounds.xMax, bot_left_bounds.yMin, template.HorizontalPadding, template.VerticalPadding);
		GUI.DrawTexture(bottom_right_bounds, template.BottomRight);

		Rect textContainerBounds = EnhancedUIBoxTemplate.ComputeInnerBounds(template, bounds);
		// Title and body are joined with a newline into a single label, styled as one block.
		GUI.Label(textContainerBounds, titleText + "\n" + bodyText, style);
	}
}
