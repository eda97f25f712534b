using UnityEngine;

/// <summary>
/// Scrolls the brushes panel's row of category icons.
/// </summary>
public class BrushCategorySlider : BaseToolSlider
{
	public override void UpdateValue(float fValue)
	{
		base.UpdateValue(fValue);
		BrushesPanel.m_Instance.UpdateVisibleCategories(fValue);
	}
}
