using UnityEngine;

/// <summary>
/// A category icon on the brushes panel; the panel sets its texture and name.
/// </summary>
public class BrushCategoryButton : BaseToolButton
{
}
