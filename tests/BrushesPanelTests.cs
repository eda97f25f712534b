/*
 * Drives the brushes panel through whole frames. Each test restarts the gallery, advances it with
 * Gallery.Run or with scripted Gallery.Input lines (turn, mouse, press, release, wheel, wait),
 * then inspects the panel's buttons, category icons, sliders and info rows. Private panel state is
 * read by field name through Gallery.Private, so the tests depend on those names and on the order
 * of the button and icon lists. The chosen brush is checked by comparing the pointer's current
 * brush guid with Gallery.BrushGuid.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The brushes panel built from the catalog, through the start's scene and input.
/// </summary>
public class BrushesPanelTests
{
	/// <summary>
	/// The field name is only a string, so renaming a panel field is not caught by the compiler.
	/// The panel-side test failures appear only when these tests run.
	/// </summary>
	static T P<T>(string sField)
	{
		return Gallery.Private<T>(GalleryScene.m_BrushesPanel, sField);
	}

	static List<BrushesPanel.BrushButton> Buttons()
	{
		return P<List<BrushesPanel.BrushButton>>("m_BrushButtons");
	}

	/// <summary>
	/// In the tests below, row 0 is compared with category names ("All Brushes", "Strokes",
	/// "Effects") and row 1 with brush names ("Ink", "Paper").
	/// </summary>
	static string Text(int iRow)
	{
		return GalleryScene.m_BrushesPanel.m_InfoTexts[iRow].m_TextMesh.text;
	}

	/// <summary>
	/// Counts only the first nine buttons, which is the button count asserted in the first test. A
	/// button counts as lit when its material's "_Activated" float is exactly 1.
	/// </summary>
	static IEnumerable<int> Lit()
	{
		return Enumerable.Range(0, 9).Where(iButton => Buttons()[iButton].m_ButtonScript.renderer.material.GetFloat("_Activated") == 1.0f);
	}

	/// <summary>Moves the pointer on the panel over vTarget by the mouse, 0.01 units a unit.</summary>
	static void PointAt(Vector3 vTarget)
	{
		// The pointer-to-target offset is rotated into the panel mesh's frame, so x and y run
		// along the panel face. It is then scaled by 100 to mouse units, so a target 0.3 to the
		// right gives "mouse 30 0". InvariantCulture keeps the decimal point a "." on any locale.
		Vector3 vOffset = Quaternion.Inverse(GalleryScene.m_BrushesPanel.m_Mesh.transform.rotation) * (vTarget - PointerScript.m_Instance.transform.position);
		Gallery.Input(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}\nwait 0.034", vOffset.x * 100.0f, vOffset.y * 100.0f));
	}

	/// <summary>The panel is built at start-up with the first brush; names shown; hover preview; icon click and slider drag pick categories; a press picks a brush.</summary>
	[Fact]
	public void PanelPicksCategoriesAndBrushes()
	{
		Gallery.Start(true);
		Gallery.Run(0.2f);
		BrushesPanel rPanel = GalleryScene.m_BrushesPanel;
		List<BrushesPanel.BrushButton> aButtons = Buttons();
		List<BrushesPanel.CategoryIcon> aIcons = P<List<BrushesPanel.CategoryIcon>>("m_CategoryIcons");
		Assert.Equal(9, aButtons.Count);
		Assert.Equal(new[] { "All Brushes", "Strokes", "Effects" }, aIcons.Take(3).Select(rIcon => rIcon.m_ButtonScript.m_ButtonDescription));
		Assert.Equal(new[] { "Ink", "Marker", "Tape", "Ribbon", "Paper", "Wire" }, aButtons.Take(6).Select(rButton => rButton.m_ButtonScript.m_ButtonDescription));
		Assert.Equal(Gallery.BrushGuid(1), PointerScript.m_Instance.GetCurrentBrushGuid());

		Color rPaint = new Color(0.0f, 0.5f, 1.0f);
		PointerScript.m_Instance.SetColor(rPaint);
		Gallery.Input("turn -35 0\nwait 0.3");
		Assert.Equal("All Brushes", Text(0));
		Assert.Equal("Ink", Text(1));
		// The name row has moved to the hovered brush "Ink", but only button 0 is lit. The
		// highlight and the name therefore follow different things.
		Assert.Equal(new[] { 0 }, Lit());
		BrushTypeButton rHovered = aButtons[1].m_ButtonScript;
		Assert.True(rHovered.m_PreviewQuad.enabled);
		Assert.Equal(rPaint, rHovered.m_PreviewQuad.material.color);
		Assert.Same(BrushCatalog.m_Instance.m_BrushCategories[0].m_Brushes[1].m_PreviewTexture, rHovered.m_PreviewQuad.material.mainTexture);
		// Only the hovered button shows its preview quad, tinted with the paint colour just set.
		Assert.False(aButtons[0].m_ButtonScript.m_PreviewQuad.enabled);

		PointAt(aIcons[1].m_GameObject.transform.position);
		Gallery.Input("press\nwait 0.034\nrelease\nwait 0.5");
		Assert.Equal("Strokes", Text(0));
		// Exactly one icon may sit within 0.1 of the centre. Single throws on zero or two, and
		// that icon must be drawn over 1.4 times icon 0's x scale.
		BrushesPanel.CategoryIcon rCentred = aIcons.Single(rIcon => Mathf.Abs(rIcon.m_CenterOffset) < 0.1f);
		Assert.Equal(0, rCentred.m_CurrentCategoryIndex);
		Assert.True(rCentred.m_GameObject.transform.localScale.x > aIcons[0].m_GameObject.transform.localScale.x * 1.4f);

		BaseToolSlider rSlider = P<BaseToolSlider>("m_CategorySlider");
		// Presses at local x -0.3 and releases at 0.2. The slider must end near 2/3, which is the
		// value that gives Effects. In the next test, 1/3, 2/3 and 1 select the three categories
		// after All Brushes.
		PointAt(rSlider.transform.TransformPoint(new Vector3(-0.3f, 0.0f, 0.0f)));
		Gallery.Input("press\nwait 0.034");
		PointAt(rSlider.transform.TransformPoint(new Vector3(0.2f, 0.0f, 0.0f)));
		Gallery.Input("release\nwait 0.1");
		Assert.Equal(2.0f / 3.0f, rSlider.GetCurrentValue(), 2);
		Assert.Equal("Effects", Text(0));
		// Switching category relabels the same button objects, so button 0 now shows the first
		// Effects brush.
		Assert.Equal("Spray", aButtons[0].m_ButtonScript.m_ButtonDescription);

		PointAt(aButtons[2].m_GameObject.transform.position);
		Gallery.Input("press\nwait 0.034\nrelease\nwait 0.1");
		Assert.Equal(Gallery.BrushGuid(10), PointerScript.m_Instance.GetCurrentBrushGuid());
		Assert.Equal("Smoke", Text(1));
		Assert.Equal(new[] { 2 }, Lit());
	}

	/// <summary>All Brushes counts every category; the grid's slider shows only when a category holds more than the 3x2 grid.</summary>
	[Fact]
	public void AllBrushesCountsEveryCategoryAndSliderShowsPastFullGrid()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		BaseToolSlider rButtonSlider = P<BaseToolSlider>("m_ButtonSlider");
		BaseToolSlider rCategorySlider = P<BaseToolSlider>("m_CategorySlider");
		// 14 is the sum of the per-category counts 7 + 5 + 2 checked below. Because 14 exceeds the
		// six-button grid, the grid slider and its knob are shown.
		Assert.Equal(14, P<int>("m_NumTotalBrushesInCurrentCategory"));
		Assert.True(rButtonSlider.m_Active && rButtonSlider.renderer.enabled && rButtonSlider.m_Nob.renderer.enabled);
		// Scrolling to the end must bring index 13, the last of 14, onto a visible button. Buttons
		// left without a brush must have their renderers hidden.
		rButtonSlider.UpdateValue(1.0f);
		List<BrushesPanel.BrushButton> aShown = Buttons().Where(rButton => rButton.m_Enabled).ToList();
		Assert.Equal(13, aShown.Max(rButton => rButton.m_CurrentBrushIndex));
		Assert.Contains(aShown, rButton => rButton.m_ButtonScript.m_ButtonDescription == "Spot Light");
		Assert.All(Buttons().Where(rButton => !rButton.m_Enabled), rButton => Assert.False(rButton.m_GameObject.renderer.enabled));

		float[] aValues = { 1.0f / 3.0f, 2.0f / 3.0f, 1.0f };
		int[] aCounts = { 7, 5, 2 };
		for (int iCategory = 0; iCategory < 3; ++iCategory)
		{
			rCategorySlider.UpdateValue(aValues[iCategory]);
			Assert.Equal(aCounts[iCategory], P<int>("m_NumTotalBrushesInCurrentCategory"));
			// Of the counts 7, 5 and 2, only 7 is more than six, so the slider shows only for the
			// first category.
			Assert.Equal(iCategory == 0, rButtonSlider.m_Active);
			Assert.Equal(iCategory == 0, rButtonSlider.renderer.enabled);
			Assert.Equal(iCategory == 0, rButtonSlider.m_Nob.renderer.enabled);
		}
		// Dropping category 0 to exactly six brushes hides the slider, so the grid must hold
		// strictly more than six for it to appear. This edits the shared catalog in place.
		BrushCatalog.m_Instance.m_BrushCategories[0].m_Brushes.RemoveAt(6);
		rCategorySlider.UpdateValue(aValues[0]);
		Assert.Equal(6, P<int>("m_NumTotalBrushesInCurrentCategory"));
		Assert.False(rButtonSlider.m_Active);
	}

	/// <summary>The wheel scrolls the grid, its slider value clamped to 0..1.</summary>
	[Fact]
	public void WheelScrollClampsSliderValue()
	{
		Gallery.Start(true);
		BaseToolSlider rSlider = P<BaseToolSlider>("m_ButtonSlider");
		Gallery.Input("turn -35 0\nwait 0.3\nwheel -1\nwait 0.1");
		// After 0.1 s the value lies strictly between the ends, so the wheel scrolls over time
		// rather than jumping. After a further 1.5 s it is clamped at exactly 1.
		Assert.InRange(rSlider.GetCurrentValue(), 0.05f, 0.95f);
		Gallery.Input("wait 1.5");
		Assert.Equal(1.0f, rSlider.GetCurrentValue());
		Assert.Contains(Buttons(), rButton => rButton.m_Enabled && rButton.m_CurrentBrushIndex == 13);
		Gallery.Input("wheel 1\nwait 1.5");
		// Scrolling back clamps at 0 and puts the first brush, "Ink", on button 0 again.
		Assert.Equal(0.0f, rSlider.GetCurrentValue());
		Assert.Equal("Ink", Buttons()[0].m_ButtonScript.m_ButtonDescription);
	}

	/// <summary>Activating the panel highlights and names the pointer's brush when a button holds it, else keeps the name.</summary>
	[Fact]
	public void SetActiveFindsPointersBrush()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		// Index 4 counted across all categories is "Paper", the fifth name in the first test's
		// list. The panel lights button 4 and names it when the panel gains the gaze.
		PointerScript.m_Instance.SetBrush(-1, 4);
		Gallery.Input("turn -35 0\nwait 0.1");
		Assert.Equal(new[] { 4 }, Lit());
		Assert.Equal("Paper", Text(1));
		Gallery.Input("turn 0 0\nwait 0.1");
		// Index 13 has no visible button at the panel's current scroll. Nothing is lit, and row 1
		// keeps the earlier "Paper".
		PointerScript.m_Instance.SetBrush(-1, 13);
		Gallery.Input("turn -35 0\nwait 0.1");
		Assert.Empty(Lit());
		Assert.Equal("Paper", Text(1));
	}
	/// <summary>A category with fewer brushes than the grid's buttons reopens after a glance away; the pointer keeps its brush.</summary>
	[Fact]
	public void ShortCategoryReopensAfterGlanceAway()
	{
		Gallery.Start(true);
		// The press after the mouse move of 77 55 must pick Effects, which the next assert checks.
		// The 0.6 s wait lets the change finish.
		Gallery.Input("wait 0.3\nturn -35 0\nwait 0.3\nmouse 77 55\npress\nwait 0.1\nrelease\nwait 0.6");
		Assert.Equal("Effects", Text(0));
		Gallery.Input("turn 0 0\nwait 0.2\nturn -35 0\nwait 0.3");
		Assert.Same(GalleryScene.m_BrushesPanel, SketchControlsScript.m_Instance.GetActivePanel());
		Assert.Equal("Effects", Text(0));
		// Only a category was clicked, so the pointer keeps the brush it had after start-up.
		Assert.Equal(Gallery.BrushGuid(1), PointerScript.m_Instance.GetCurrentBrushGuid());
	}
}
