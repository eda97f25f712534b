using UnityEngine;

/// <summary>
/// Scrolls the brushes panel's grid.
/// </summary>
public class BrushButtonSlider : BaseToolSlider
{
	public override void UpdateValue(float fValue)
	{
		base.UpdateValue(fValue);
		BrushesPanel.m_Instance.UpdateVisibleBrushes(fValue);
	}
}
