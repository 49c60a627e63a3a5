/// <summary>
/// Holder of the formula delegate: a property that is computed when asked, such as a gun's
/// projected rate of fire.
/// </summary>
public class UIElementFormulaicSelector {
	public delegate float formulaResult();
}
