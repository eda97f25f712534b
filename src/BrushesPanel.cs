/*
 * Runs a gaze panel with two scrolling pickers. One is a horizontal carousel of category icons,
 * and its first slot stands for All Brushes. The other is a grid of brush buttons for the chosen
 * category. Awake gathers the sliders and Start builds the icon and button objects.
 * UpdateVisibleCategories and UpdateVisibleBrushes take a slider fraction, lay the objects out,
 * wrap them at the edges and reload only the textures that changed. The icon that lands at the
 * centre becomes the active category, which resets the grid. UpdatePanel turns raycasts and mouse
 * input into brush choices or pending scroll amounts, and Update eases those amounts into the
 * slider values over several frames.
 */
using UnityEngine;
using System.Collections.Generic;

public class BrushesPanel : BaseGazePanel
{
	/// <summary>
	/// One slot of the category carousel. m_BaseOffset is its fixed position in the row, and
	/// m_CurrentCategoryIndex is the category it shows now, with -1 for All Brushes.
	/// </summary>
	public class CategoryIcon
	{
		public bool m_Enabled;
		public GameObject m_GameObject;
		public BrushCategoryButton m_ButtonScript;
		public int m_BaseOffset;
		public int m_CurrentCategoryIndex;
		public float m_CenterOffset;
	};

	/// <summary>
	/// One cell of the brush grid. m_BaseOffsetX and m_BaseOffsetY are its column and row,
	/// m_CurrentBrushIndex is the brush it shows after wrapping, and m_RotationOffset is how far
	/// past the flat area it has rolled.
	/// </summary>
	public class BrushButton
	{
		public bool m_Enabled;
		public GameObject m_GameObject;
		public BrushTypeButton m_ButtonScript;
		public int m_BaseOffsetX;
		public int m_BaseOffsetY;
		public int m_CurrentBrushIndex;
		public float m_RotationOffset;
	};

	public static BrushesPanel m_Instance;

	public Texture2D m_AllBrushesIcon;

	public GameObject m_CategoryIconPrefab;
	private List<CategoryIcon> m_CategoryIcons;
	public Vector3 m_CategoryIconCenter;
	public float m_CategoryIconSpacing;
	/// <summary>
	/// Number of icon slots built. The carousel wraps these slots, so there can be fewer slots than
	/// categories.
	/// </summary>
	public int m_CategoryIconCount;
	/// <summary>
	/// Length of the scrollable row: one spacing per category plus one for All Brushes.
	/// </summary>
	private float m_CategoryIconsTotalWidth;
	private Vector3 m_CategoryIconBaseScale;
	/// <summary>
	/// Signed distance still to scroll the carousel. Update hands it out a step at a time, and a
	/// click on an icon sets it.
	/// </summary>
	private float m_CategoryIconAdjustmentAmount;
	public float m_CategoryIconAdjustmentSpeed;

	public GameObject m_BrushButtonPrefab;
	private List<BrushButton> m_BrushButtons;
	/// <summary>
	/// Columns (x) and visible rows (y) of the grid. One extra row of buttons is built so the grid
	/// can wrap.
	/// </summary>
	public Vector2 m_BrushButtonGridCount;
	public Vector3 m_BrushButtonOffset;
	public Vector2 m_BrushButtonSpacing;
	public float m_BrushButtonMaxRollAngle;
	/// <summary>
	/// Number of brushes the grid must reach: the active category's count, or the sum over all
	/// categories in All Brushes mode.
	/// </summary>
	private int m_NumTotalBrushesInCurrentCategory;
	/// <summary>
	/// Makes the next UpdateVisibleBrushes pass reload every button's texture, even where the shown
	/// brush has not changed. That pass clears it.
	/// </summary>
	private bool m_RequestBrushTextureRefresh;
	/// <summary>
	/// Signed distance still to scroll the grid, taken from the scroll wheel or from a hovered
	/// button's roll offset.
	/// </summary>
	private float m_BrushButtonAdjustmentAmount;
	public float m_BrushButtonAdjustmentSpeed;

	private List<BaseToolSlider> m_Sliders;
	private BrushButtonSlider m_ButtonSlider;
	private BrushCategorySlider m_CategorySlider;

	/// <summary>
	/// Index into the catalog's category list, or -1 for All Brushes.
	/// </summary>
	private int m_ActiveCategory;
	private int m_ActiveBrushIndex;
	private string m_ActiveCategoryName;
	private string m_ActiveBrushName;

	public Material m_BrushPreviewMaterialOverride;
	public float m_ScrollWheelSpeed = 2.0f;

	// Use this for initialization
	void Awake()
	{
		m_Instance = this;
		InitPanel();

		m_CategoryIcons = new List<CategoryIcon>();
		m_BrushButtons = new List<BrushButton>();

		m_Sliders = new List<BaseToolSlider>();
		FindSlidersInChildren(transform);

		m_ActiveCategory = 0;
		// The first grid pass must load every texture, because no button has shown a brush yet.
		m_RequestBrushTextureRefresh = true;
	}

	/// <summary>
	/// Runs after every Awake, so the catalog and the pointer are ready: the buttons are built and
	/// the pointer gets its first brush.
	/// </summary>
	void Start()
	{
		BuildButtonsFromBrushes();
		ResetBrushType();
	}

	/// <summary>
	/// Walks the child tree depth first and collects every BaseToolSlider. An inactive child is
	/// skipped together with everything below it. When several children carry a BrushButtonSlider
	/// or BrushCategorySlider, the last one found is kept.
	/// </summary>
	private void FindSlidersInChildren(Transform rParent)
	{
		for (int i = 0; i < rParent.childCount; ++i)
		{
			Transform rChild = rParent.GetChild(i);

			if (rChild.gameObject.activeSelf)
			{
				BaseToolSlider rSlider = rChild.GetComponent<BaseToolSlider>();
				if (rSlider != null)
				{
					BrushButtonSlider rButtonSliderTest = rChild.GetComponent<BrushButtonSlider>();
					if (rButtonSliderTest)
					{
						m_ButtonSlider = rButtonSliderTest;
					}

					BrushCategorySlider rCategorySliderTest = rChild.GetComponent<BrushCategorySlider>();
					if (rCategorySliderTest)
					{
						m_CategorySlider = rCategorySliderTest;
					}

					m_Sliders.Add(rSlider);
				}
				FindSlidersInChildren(rChild);
			}
		}
	}

	/// <summary>
	/// Instantiates the icons and buttons under m_Mesh, lays them out at slider value 0 and gives
	/// them all the inactive gaze colour. The categories are laid out first because this puts the
	/// All Brushes icon at the centre. SetActiveCategory then sets the category and brush count
	/// before the grid is placed.
	/// </summary>
	public void BuildButtonsFromBrushes()
	{
		for (int i = 0; i < m_CategoryIconCount; ++i)
		{
			GameObject rNew = (GameObject)GameObject.Instantiate(m_CategoryIconPrefab);
			rNew.transform.position = transform.position;
			rNew.transform.rotation = transform.rotation;
			rNew.transform.parent = m_Mesh.transform;

			CategoryIcon rCatIcon = new CategoryIcon();
			rCatIcon.m_GameObject = rNew;
			rCatIcon.m_ButtonScript = rNew.GetComponent<BrushCategoryButton>();
			rCatIcon.m_BaseOffset = i;
			m_CategoryIcons.Add(rCatIcon);

			// Every icon comes from the same prefab, so the scale of any one of them serves as the
			// base scale.
			m_CategoryIconBaseScale = rNew.transform.localScale;
		}

		// Example: 6 categories at spacing 0.2 give a width of 1.4.
		m_CategoryIconsTotalWidth = m_CategoryIconSpacing * (BrushCatalog.m_Instance.m_BrushCategories.Count + 1);

		// Example: a 4 by 3 grid builds 4 * 4 = 16 buttons, and the last row is the spare one that
		// wrapping moves.
		int iNumBrushButtons = (int)(m_BrushButtonGridCount.x * (m_BrushButtonGridCount.y + 1));

		for (int i = 0; i < iNumBrushButtons; ++i)
		{			
			GameObject rNew = (GameObject)GameObject.Instantiate(m_BrushButtonPrefab);
			rNew.transform.position = transform.position;
			rNew.transform.rotation = transform.rotation;
			rNew.transform.parent = m_Mesh.transform;

			BrushButton rBrushButton = new BrushButton();
			rBrushButton.m_GameObject = rNew;
			rBrushButton.m_ButtonScript = rNew.GetComponent<BrushTypeButton>();
			rBrushButton.m_ButtonScript.LateInitButton(m_BrushButtonOffset.z);

			// Example: in a 4-column grid, button 6 sits at column 2, row 1.
			rBrushButton.m_BaseOffsetX = i % (int)m_BrushButtonGridCount.x;
			rBrushButton.m_BaseOffsetY = i / (int)m_BrushButtonGridCount.x;
			m_BrushButtons.Add(rBrushButton);
		}

		m_RequestBrushTextureRefresh = true;

		UpdateVisibleCategories(0.0f, true);
		UpdateVisibleBrushes(0.0f);

		ClearItemText();

		for (int i = 0; i < m_BrushButtons.Count; ++i)
		{
			m_BrushButtons[i].m_ButtonScript.SetButtonColor(m_GazeHighlightInactiveColor);
		}

		for (int i = 0; i < m_Sliders.Count; ++i)
		{
			m_Sliders[i].SetSliderColor(m_GazeHighlightInactiveColor);
		}

		for (int i = 0; i < m_CategoryIcons.Count; ++i)
		{
			m_CategoryIcons[i].m_ButtonScript.SetButtonColor(m_GazeHighlightInactiveColor);
		}
	}

	/// <summary>
	/// Selects the first brush of the active category at 25% size and shows the name on the button
	/// in slot 0.
	/// </summary>
	public void ResetBrushType()
	{
		m_ActiveBrushIndex = 0;
		PointerScript.m_Instance.SetBrush(m_ActiveCategory, m_ActiveBrushIndex);
		PointerScript.m_Instance.SetBrushSizeByPercent(0.25f);

		m_ActiveBrushName = m_BrushButtons[m_ActiveBrushIndex].m_ButtonScript.m_ButtonDescription;
		SetItemExtraText(m_ActiveBrushName, 1);
	}

	private void SetActiveCategory(int iIndex, string sCategoryName)
	{
		// Nothing happens when this index is already active. The layout pass calls this method
		// each time, so it only acts when a new icon reaches the centre.
		if (m_ActiveCategory != iIndex)
		{
			m_ActiveBrushIndex = 0;
			m_ActiveCategory = iIndex;
			UpdateCategoryIconHighlights();

			//If it's the all category, iterate each category to find the full count of brushes
			//Otherwise, just the current category
			m_NumTotalBrushesInCurrentCategory = 0;
			if (m_ActiveCategory == -1)
			{
				List<BrushCatalog.Category> rCategories = BrushCatalog.m_Instance.m_BrushCategories;
				for (int i = 0; i < rCategories.Count; ++i)
				{
					m_NumTotalBrushesInCurrentCategory += rCategories[i].m_Brushes.Count;
				}
			}
			else
			{
				List<BrushCatalog.Brush> rCurrentBrushes = BrushCatalog.m_Instance.m_BrushCategories[iIndex].m_Brushes;
				m_NumTotalBrushesInCurrentCategory = rCurrentBrushes.Count;
			}

			// The slider appears only when the brushes outnumber the visible cells: 13 brushes in
			// a 4 by 3 grid need it, 12 do not.
			bool bIsSliderRequired = (m_NumTotalBrushesInCurrentCategory > (m_BrushButtonGridCount.x * m_BrushButtonGridCount.y));
			m_ButtonSlider.SetActive(bIsSliderRequired);

			m_RequestBrushTextureRefresh = true;
			// Scrolls the grid back to the top for the new category. The refresh flag set just
			// above makes the next grid pass reload every texture.
			StompButtonSliderValue(0.0f);

			m_ActiveCategoryName = sCategoryName;
			m_ActiveBrushName = m_BrushButtons[m_ActiveBrushIndex].m_ButtonScript.m_ButtonDescription;
			SetItemMainText(m_ActiveCategoryName, true);
			SetItemExtraText(m_ActiveBrushName, 1);
		}
	}

	private void UpdateCategoryIconHighlights()
	{
		for (int i = 0; i < m_CategoryIcons.Count; ++i)
		{
			m_CategoryIcons[i].m_ButtonScript.SetButtonSelected(m_CategoryIcons[i].m_CurrentCategoryIndex == m_ActiveCategory);
		}
	}

	/// <summary>
	/// Returns the icon slot that shows the active category, or 0 when no slot shows it.
	/// </summary>
	private int GetIconIndexOfCurrentCategory()
	{
		for (int i = 0; i < m_CategoryIcons.Count; ++i)
		{
			if (m_CategoryIcons[i].m_CurrentCategoryIndex == m_ActiveCategory)
			{
				return i;
			}
		}

		return 0;
	}

	/// <summary>
	/// Turns a scroll distance into a slider fraction of the scrollable width. Example: a width of
	/// 1.4 at spacing 0.2 leaves 1.2, so a distance of 0.3 becomes 0.25. When the row holds one
	/// icon's width or less, it returns 0.
	/// </summary>
	private float DistanceToCategorySliderPercent(float fDist)
	{
		float fVisibleWidth = m_CategoryIconsTotalWidth - m_CategoryIconSpacing; //-m_CategoryIconSpacing since we need to show at least one icon
		if (fVisibleWidth > 0.0f)
		{
			return fDist / fVisibleWidth;
		}

		return 0.0f;
	}

	/// <summary>
	/// Places each icon slot for a given slider fraction. The row slides left by up to the
	/// scrollable width, and a slot that passes the left end wraps to the right with its category
	/// raised by the slot count. Icons beyond the flat middle roll away, and the icon at the centre
	/// is enlarged and made the active category. bForceTextures reloads textures even for slots
	/// whose category did not change.
	/// </summary>
	public void UpdateVisibleCategories(float fSliderPercent, bool bForceTextures = false)
	{
		List<BrushCatalog.Category> rCategories = BrushCatalog.m_Instance.m_BrushCategories;
		int iNumCategories = rCategories.Count;

		float fVisibleWidth = m_CategoryIconsTotalWidth - m_CategoryIconSpacing;
		float fCurOffset = 0.0f;
		if (fVisibleWidth > 0.0f)
		{
			fCurOffset = fVisibleWidth * fSliderPercent;
		}

		float fRadiusOffset = m_CategoryIconSpacing * 0.5f;
		Quaternion rBaseRotation = m_Mesh.transform.rotation;

		// The slots cover this width, and the flat region stops half a spacing inside each end.
		float fOverlappedIconsWidth = m_CategoryIconSpacing * m_CategoryIconCount;
		float fHalfOverlappedIconsWidth = fOverlappedIconsWidth * 0.5f;
		float fCenterLeftExtent = m_CategoryIconCenter.x - fHalfOverlappedIconsWidth + fRadiusOffset;
		float fCenterRightExtent = m_CategoryIconCenter.x + fHalfOverlappedIconsWidth - fRadiusOffset;

		for (int i = 0; i < m_CategoryIconCount; ++i)
		{
			// Slot 0 starts on category -1, All Brushes, and each slot to its right starts on the
			// next category.
			int iCategoryIndex = i - 1;

			Vector3 vPos = m_CategoryIcons[i].m_GameObject.transform.localPosition;
			vPos.x = m_CategoryIconCenter.x + (i * m_CategoryIconSpacing) - fCurOffset;
			vPos.y = m_CategoryIconCenter.y;
			vPos.z = m_CategoryIconCenter.z;

			//infinite wrapping loop movement
			while (vPos.x < (m_CategoryIconCenter.x - fHalfOverlappedIconsWidth))
			{
				vPos.x += fOverlappedIconsWidth;
				iCategoryIndex += m_CategoryIconCount;
			}

			//Only update the texture if we HAVE to, since this is quite slow
			if (m_CategoryIcons[i].m_CurrentCategoryIndex != iCategoryIndex || bForceTextures)
			{
				if (iCategoryIndex == -1) //Special case for the first icon, the All Brushes category
				{
					m_CategoryIcons[i].m_ButtonScript.SetButtonTexture(ref m_AllBrushesIcon);
					m_CategoryIcons[i].m_ButtonScript.m_ButtonDescription = "All Brushes";
				}
				else if (iCategoryIndex < iNumCategories)
				{					
					// A slot past the last category keeps its old texture, and it is hidden
					// further down.
					m_CategoryIcons[i].m_ButtonScript.SetButtonTexture(ref rCategories[iCategoryIndex].m_IconTexture);
					m_CategoryIcons[i].m_ButtonScript.m_ButtonDescription = rCategories[iCategoryIndex].m_Name;
				}
			}

			float fDistanceAway = 0.0f;
			Quaternion rNewRotation = rBaseRotation;

			// Past the flat region the icon turns about Y in proportion to its distance past the
			// edge, measured against half a spacing. It is also shifted in z and x so it curls
			// away. Example: at half a spacing past the edge it turns by the full maximum angle.
			if (vPos.x < fCenterLeftExtent)
			{
				fDistanceAway = (vPos.x - fCenterLeftExtent);
				float fPercentAway = fDistanceAway / fRadiusOffset;
				float fRollAngle = -m_BrushButtonMaxRollAngle * fPercentAway;
				float fRadRollAngle = Mathf.Deg2Rad * fRollAngle;
				Quaternion qCycleRotation = Quaternion.Euler(0.0f, fRollAngle, 0.0f);
				rNewRotation = rBaseRotation * qCycleRotation;

				vPos.z += Mathf.Sin(fRadRollAngle) * fRadiusOffset;
				vPos.x += ((1.0f - Mathf.Cos(fRadRollAngle)) * fRadiusOffset * 0.5f);
			}
			else if (vPos.x > fCenterRightExtent)
			{
				fDistanceAway = (vPos.x - fCenterRightExtent);
				float fPercentAway = fDistanceAway / fRadiusOffset;
				float fRollAngle = -m_BrushButtonMaxRollAngle * fPercentAway;
				float fRadRollAngle = Mathf.Deg2Rad * fRollAngle;
				Quaternion qCycleRotation = Quaternion.Euler(0.0f, fRollAngle, 0.0f);
				rNewRotation = rBaseRotation * qCycleRotation;

				vPos.z -= Mathf.Sin(fRadRollAngle) * fRadiusOffset;
				vPos.x -= ((1.0f - Mathf.Cos(fRadRollAngle)) * fRadiusOffset * 0.5f);
			}

			Vector3 vNewScale = m_CategoryIconBaseScale;
            // The icon within half a spacing of the centre picks the active category, grows by
            // half and moves half a spacing in z.
            if (Mathf.Abs(vPos.x - m_CategoryIconCenter.x) < fRadiusOffset)
            {
                SetActiveCategory(iCategoryIndex, m_CategoryIcons[i].m_ButtonScript.m_ButtonDescription);
                vNewScale *= 1.5f;
				vPos.z -= fRadiusOffset;
            }

			// The icon is hidden when its slot has run past the last category or slid off the
			// right end of the row.
			bool bShouldBeActive = iCategoryIndex < rCategories.Count && vPos.x < (fCenterRightExtent + fRadiusOffset);

			m_CategoryIcons[i].m_GameObject.transform.rotation = rNewRotation;
			m_CategoryIcons[i].m_GameObject.transform.localPosition = vPos;
			m_CategoryIcons[i].m_GameObject.transform.localScale = vNewScale;
			m_CategoryIcons[i].m_CurrentCategoryIndex = iCategoryIndex;
			// Kept so a click can scroll this icon to the centre: Update subtracts this distance
			// from the slider value.
			m_CategoryIcons[i].m_CenterOffset = m_CategoryIconCenter.x - vPos.x;
			m_CategoryIcons[i].m_Enabled = bShouldBeActive;
			m_CategoryIcons[i].m_GameObject.renderer.enabled = bShouldBeActive;
		}

		// Run again because SetActiveCategory may have changed the category while later slots
		// still held their old indices.
		UpdateCategoryIconHighlights();
	}

	private void UpdateBrushButtonHighlights()
	{
		for (int i = 0; i < m_BrushButtons.Count; ++i)
		{
			m_BrushButtons[i].m_ButtonScript.SetButtonSelected(m_BrushButtons[i].m_CurrentBrushIndex == m_ActiveBrushIndex);
		}
	}

	/// <summary>
	/// The scrollable height is the one UpdateVisibleBrushes lays out. Example: 10 brushes in 4
	/// columns give 3 rows and a height of 2.5 spacings.
	/// </summary>
	private float DistanceToBrushSliderPercent(float fDist)
	{
		int iLargestGridHeight = (m_NumTotalBrushesInCurrentCategory - 1) / (int)m_BrushButtonGridCount.x + 1;
		float fLargestGridHeight = m_BrushButtonSpacing.y * (iLargestGridHeight - 0.5f); 
		float fGridHeight = m_BrushButtonGridCount.y * m_BrushButtonSpacing.y;
		float fVisibleHeight = fLargestGridHeight - fGridHeight; 
		if (fVisibleHeight > 0.0f)
		{
			return fDist / fVisibleHeight;
		}
		return 0.0f;
	}

	/// <summary>
	/// Places each grid button for a given slider fraction. The grid moves up by up to the
	/// scrollable height. A button more than half a spacing above the top row wraps to the bottom
	/// and shows the brush one full button set further on. Buttons outside the flat area roll about
	/// X, and textures load only where the brush changed or a refresh was requested.
	/// </summary>
	public void UpdateVisibleBrushes(float fSliderPercent)
	{
		// Rows needed, rounded up. C# integer division truncates toward zero, so 0 brushes still
		// give 1 row.
		int iLargestNumRows = (m_NumTotalBrushesInCurrentCategory - 1) / (int)m_BrushButtonGridCount.x + 1;
		float fLargestGridHeight = m_BrushButtonSpacing.y * (iLargestNumRows - 0.5f);
		float fGridHeight = m_BrushButtonGridCount.y * m_BrushButtonSpacing.y;
		float fCurOffset = 0.0f;
		// This height is zero or negative when every brush fits, and then the grid does not
		// scroll.
		float fVisibleHeight = fLargestGridHeight - fGridHeight;
		if (fVisibleHeight > 0.0f)
		{
			fCurOffset = fVisibleHeight * fSliderPercent;
		}

		float fRadiusOffset = m_BrushButtonSpacing.y * 0.5f;
		Quaternion rBaseRotation = m_Mesh.transform.rotation;

		int iNumBrushButtons = m_BrushButtons.Count;
		// Height of all the rows built: the visible rows plus the spare one.
		float fOverlappedHeight = (m_BrushButtonGridCount.y + 1) * m_BrushButtonSpacing.y;

		for (int i = 0; i < iNumBrushButtons; ++i)
		{
			int iBrushIndex = i;

			Vector3 vPos = m_BrushButtons[i].m_GameObject.transform.localPosition;
			vPos.x = m_BrushButtonOffset.x + (m_BrushButtons[i].m_BaseOffsetX * m_BrushButtonSpacing.x);
			vPos.y = m_BrushButtonOffset.y - (m_BrushButtons[i].m_BaseOffsetY * m_BrushButtonSpacing.y) + fCurOffset;
			vPos.z = m_BrushButtonOffset.z;

			//infinite wrapping loop movement
			while (vPos.y > (m_BrushButtonOffset.y + fRadiusOffset))
			{
				vPos.y -= fOverlappedHeight;
				iBrushIndex += iNumBrushButtons;
			}

			// A button past the last brush keeps its old texture, and it is hidden below.
			if (iBrushIndex < m_NumTotalBrushesInCurrentCategory)
			{
				//Only update the texture if we HAVE to, since this is quite slow
				if (m_BrushButtons[i].m_CurrentBrushIndex != iBrushIndex || m_RequestBrushTextureRefresh)
				{
					BrushCatalog.Brush rNewBrush = GetBrushByIndex(iBrushIndex);
					if (rNewBrush != null)
					{
						m_BrushButtons[i].m_ButtonScript.SetButtonTexture(ref rNewBrush.m_ButtonTexture);
						// When the override material is set, it replaces every brush's own
						// material on the preview quad.
						if (m_BrushPreviewMaterialOverride != null)
						{
							m_BrushButtons[i].m_ButtonScript.SetPreviewQuadMaterialAndTexture(ref m_BrushPreviewMaterialOverride, ref rNewBrush.m_PreviewTexture);
						}
						else
						{
							m_BrushButtons[i].m_ButtonScript.SetPreviewQuadMaterialAndTexture(ref rNewBrush.m_Material, ref rNewBrush.m_PreviewTexture);
						}
						m_BrushButtons[i].m_ButtonScript.SetDescriptionText(rNewBrush.m_Description, rNewBrush.m_DescriptionExtra);
					}
				}
			}

			float fDistanceAway = 0.0f;
			// Lower edge of the flat area, half a spacing below the last visible row. With 3
			// visible rows at spacing 1, it lies 2.5 below the top row.
			float fBottomBoundary = m_BrushButtonOffset.y - fOverlappedHeight + (m_BrushButtonSpacing.y * 1.5f);
			Quaternion rNewRotation = rBaseRotation;

			// Above the top row a button turns about X and reaches the maximum angle half a
			// spacing up. It is also moved in z and pulled down so it curls over the edge.
			if (vPos.y > m_BrushButtonOffset.y)
			{
				fDistanceAway = (vPos.y - m_BrushButtonOffset.y);
				float fPercentAway = fDistanceAway / fRadiusOffset;
				float fRollAngle = m_BrushButtonMaxRollAngle * fPercentAway;
				float fRadRollAngle = Mathf.Deg2Rad * fRollAngle;
				Quaternion qCycleRotation = Quaternion.Euler(fRollAngle, 0.0f, 0.0f);
				rNewRotation = rBaseRotation * qCycleRotation;

				vPos.z += Mathf.Sin(fRadRollAngle) * fRadiusOffset;
				vPos.y -= (1.0f - Mathf.Cos(fRadRollAngle)) * fRadiusOffset * 0.5f;
			}
			else if (vPos.y < fBottomBoundary)
			{
				fDistanceAway = (vPos.y - fBottomBoundary);
				float fPercentAway = fDistanceAway / fRadiusOffset;
				float fRollAngle = m_BrushButtonMaxRollAngle * fPercentAway;
				float fRadRollAngle = Mathf.Deg2Rad * fRollAngle;
				Quaternion qCycleRotation = Quaternion.Euler(fRollAngle, 0.0f, 0.0f);
				rNewRotation = rBaseRotation * qCycleRotation;

				vPos.z -= Mathf.Sin(fRadRollAngle) * fRadiusOffset;
				vPos.y += (1.0f - Mathf.Cos(fRadRollAngle)) * fRadiusOffset * 0.5f;
			}

			bool bShouldBeActive = iBrushIndex < m_NumTotalBrushesInCurrentCategory;

			m_BrushButtons[i].m_GameObject.transform.rotation = rNewRotation;
			m_BrushButtons[i].m_GameObject.transform.localPosition = vPos;
			m_BrushButtons[i].m_CurrentBrushIndex = iBrushIndex;
			// Signed roll distance. UpdatePanel uses it as the scroll needed to bring a hovered
			// button back onto the flat area.
			m_BrushButtons[i].m_RotationOffset = fDistanceAway;
			m_BrushButtons[i].m_Enabled = bShouldBeActive;
			m_BrushButtons[i].m_GameObject.renderer.enabled = bShouldBeActive;
		}
		// The flag is cleared only here, so a request made by SetActiveCategory waits for the next
		// grid pass.
		m_RequestBrushTextureRefresh = false;

		UpdateBrushButtonHighlights();
	}

	/// <summary>
	/// In All Brushes mode the index runs through the categories in catalog order. Otherwise the
	/// index goes straight into the category list. Either way null is returned past the end.
	/// </summary>
	private BrushCatalog.Brush GetBrushByIndex(int iIndex)
	{
		List<BrushCatalog.Category> rCategories = BrushCatalog.m_Instance.m_BrushCategories;
		if (m_ActiveCategory == -1)
		{
			for (int i = 0; i < rCategories.Count; ++i)
			{
				// Example: with categories of 3 and 5 brushes, index 4 maps to the second brush of
				// the second category.
				if (iIndex >= rCategories[i].m_Brushes.Count)
				{
					iIndex -= rCategories[i].m_Brushes.Count;
				}
				else
				{
					return rCategories[i].m_Brushes[iIndex];
				}
			}
		}
		else if (iIndex < rCategories[m_ActiveCategory].m_Brushes.Count)
		{
			return rCategories[m_ActiveCategory].m_Brushes[iIndex];
		}

		return null;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Eases pending scrolls into the sliders. Each frame moves at most speed times frame time
		// toward the target and ends exactly on it. Example: -0.3 pending at speed 2 and 0.05 s
		// per frame moves -0.1, leaving -0.2.
		if (Mathf.Abs(m_BrushButtonAdjustmentAmount) > 0.0f)
		{
			float fSmoothAmount = m_BrushButtonAdjustmentSpeed * Time.deltaTime;
			if (fSmoothAmount > Mathf.Abs(m_BrushButtonAdjustmentAmount))
			{
				fSmoothAmount = m_BrushButtonAdjustmentAmount;
			}
			else if (m_BrushButtonAdjustmentAmount < 0.0f)
			{
				fSmoothAmount *= -1.0f;
			}

			m_BrushButtonAdjustmentAmount -= fSmoothAmount;
			
			// A positive amount lowers the slider value, and so the grid offset. The clamp stops
			// the scroll at either end.
			float fNewValue = m_ButtonSlider.GetCurrentValue() - DistanceToBrushSliderPercent(fSmoothAmount);
			fNewValue = Mathf.Clamp(fNewValue, 0.0f, 1.0f);
			StompButtonSliderValue(fNewValue);

			UpdateBrushButtonHighlights();
		}

		if (Mathf.Abs(m_CategoryIconAdjustmentAmount) > 0.0f)
		{
			float fSmoothAmount = m_CategoryIconAdjustmentSpeed * Time.deltaTime;
			if (fSmoothAmount > Mathf.Abs(m_CategoryIconAdjustmentAmount))
			{
				fSmoothAmount = m_CategoryIconAdjustmentAmount;
			}
			else if (m_CategoryIconAdjustmentAmount < 0.0f)
			{
				fSmoothAmount *= -1.0f;
			}

			m_CategoryIconAdjustmentAmount -= fSmoothAmount;

			// The carousel works the same way. An icon left of centre has a positive centre
			// offset, so scrolling to it lowers the value.
			float fNewValue = m_CategorySlider.GetCurrentValue() - DistanceToCategorySliderPercent(fSmoothAmount);
			fNewValue = Mathf.Clamp(fNewValue, 0.0f, 1.0f);
			StompCategorySliderValue(fNewValue);
		}

		CalculateBounds();
		UpdateDescriptions();
		UpdateGazeBehavior();
	}

	/// <summary>
	/// Sets the slider value and moves its knob to match: 0 puts the knob at -0.5 of the mesh
	/// width, 1 at +0.5.
	/// </summary>
	private void StompButtonSliderValue(float fValue)
	{
		m_ButtonSlider.UpdateValue(fValue);
		Vector3 vNobPos = m_ButtonSlider.m_Nob.transform.localPosition;
		vNobPos.x = (fValue - 0.5f) * m_ButtonSlider.m_MeshScale.x;
		m_ButtonSlider.m_Nob.transform.localPosition = vNobPos;
	}

	private void StompCategorySliderValue(float fValue)
	{
		m_CategorySlider.UpdateValue(fValue);
		Vector3 vNobPos = m_CategorySlider.m_Nob.transform.localPosition;
		vNobPos.x = (fValue - 0.5f) * m_CategorySlider.m_MeshScale.x;
		m_CategorySlider.m_Nob.transform.localPosition = vNobPos;
	}

	public override void UpdatePanel(Vector3 vToPanel, Vector3 vHitPoint)
	{
		base.UpdatePanel(vToPanel, vHitPoint);

		m_PointerShouldBeHidden = false;

		Vector3 vCursorOrigin = PointerScript.m_Instance.transform.position;
		RaycastHit rHit;
		// The ray starts one unit behind the pointer along the panel's forward axis, so colliders
		// up to a unit behind the pointer are still hit.
		Ray rCursorRay = new Ray(vCursorOrigin - transform.forward, transform.forward);
		
		float fMouseWheelMove = Input.GetAxis("Mouse ScrollWheel");
		if (Mathf.Abs(fMouseWheelMove) > 0.0001f)
		{
			// While the wheel turns, its movement becomes the pending grid scroll and every other
			// input is skipped for this call.
			m_BrushButtonAdjustmentAmount = fMouseWheelMove * m_ScrollWheelSpeed;
			return; //Hijack everything
		}

		for (int i = 0; i < m_CategoryIconCount; ++i)
		{
			// Reads as (enabled and nothing holds input) or this object holds input, so a held
			// object is tested even when it is disabled.
			if (m_CategoryIcons[i].m_Enabled && m_ActiveInputObject == null || 
				m_ActiveInputObject == m_CategoryIcons[i].m_GameObject)
			{
				if (m_CategoryIcons[i].m_GameObject.collider.Raycast(rCursorRay, out rHit, 100.0f))
				{
					// A click counts only on the press frame. It starts scrolling the icon to the
					// centre and sets the pointer to the first brush of the category that is
					// active at that moment.
					if (Input.GetMouseButtonDown(0))
					{
						m_CategoryIconAdjustmentAmount = m_CategoryIcons[i].m_CenterOffset;
						PointerScript.m_Instance.SetBrush(m_ActiveCategory, 0);
					}
					return;
				}
			}
		}

		for (int i = 0; i < m_BrushButtons.Count; ++i)
		{
			if (m_BrushButtons[i].m_Enabled && m_ActiveInputObject == null ||
				m_ActiveInputObject == m_BrushButtons[i].m_GameObject)
			{
				if (m_BrushButtons[i].m_GameObject.collider.Raycast(rCursorRay, out rHit, 100.0f))
				{
					// While the mouse is held, ButtonPressed decides whether this frame counts as
					// a press. A press updates the pointer, the highlights and the shown name.
					if (Input.GetMouseButton(0))
					{
						if (m_BrushButtons[i].m_ButtonScript.ButtonPressed())
						{
							m_ActiveBrushIndex = m_BrushButtons[i].m_CurrentBrushIndex;
							PointerScript.m_Instance.SetBrush(m_ActiveCategory, m_ActiveBrushIndex);
							UpdateBrushButtonHighlights();

							m_ActiveBrushName = m_BrushButtons[i].m_ButtonScript.m_ButtonDescription;
							SetItemExtraText(m_ActiveBrushName, 1);
						}
					}
					else
					{
						m_BrushButtons[i].m_ButtonScript.ButtonHover();
					}

					// A hovered button outside the flat area starts a scroll that brings it back,
					// unless a scroll is already under way.
					if (Mathf.Abs(m_BrushButtonAdjustmentAmount) < 0.0001f)
					{
						m_BrushButtonAdjustmentAmount = m_BrushButtons[i].m_RotationOffset;
					}
					m_BrushButtons[i].m_ButtonScript.SetDescriptionActive(true);
					m_BrushButtons[i].m_ButtonScript.SetPreviewColor(PointerScript.m_Instance.GetCurrentColor());

					m_PointerShouldBeHidden = true;

					// Buttons before this one were cleared by the else branch as the loop passed
					// them, so only the rest need clearing here.
					for (int j = i+1; j < m_BrushButtons.Count; ++j)
					{
						m_BrushButtons[j].m_ButtonScript.SetDescriptionActive(false);
						m_BrushButtons[j].m_ButtonScript.ButtonUntouched();
					}
					return; //if we hit exactly one button, we're done
				}
				else
				{
					m_BrushButtons[i].m_ButtonScript.SetDescriptionActive(false);
					m_BrushButtons[i].m_ButtonScript.ButtonUntouched();
				}
			}
		}

		// A free slider is grabbed when its own collider is hit while the mouse is held. Once it
		// holds input it follows hits on the panel's collider, so dragging keeps working off the
		// slider.
		for (int i = 0; i < m_Sliders.Count; ++i)
		{
			if (m_Sliders[i].m_Active)
			{
				if (m_ActiveInputObject == null)
				{
					if (m_Sliders[i].m_Collider.Raycast(rCursorRay, out rHit, 100.0f))
					{
						if (Input.GetMouseButton(0))
						{
							Vector3 vHitPosition = rHit.point;
							BaseToolSlider rSlider = m_Sliders[i];
							SelectAndPositionSlider(ref rSlider, ref vHitPosition);
						}
						return;
					}
				}
				else
				{
					if (m_ActiveInputObject == m_Sliders[i].gameObject)
					{
						if (m_Collider.Raycast(rCursorRay, out rHit, 100.0f))
						{
							Vector3 vHitPosition = rHit.point;
							BaseToolSlider rSlider = m_Sliders[i];
							SelectAndPositionSlider(ref rSlider, ref vHitPosition);
							return;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// On hide, every brush description is closed. On show, the visible buttons are searched for
	/// the pointer's current brush by GUID string. If no button shows it, the index stays -1, no
	/// button is highlighted and the previous brush name is shown.
	/// </summary>
	public override void SetActive(bool bActive)
	{
		base.SetActive(bActive);

		if (!m_Active)
		{
			for (int i = 0; i < m_BrushButtons.Count; ++i)
			{
				m_BrushButtons[i].m_ButtonScript.SetDescriptionActive(false);
			}
		}
		else
		{
			m_ActiveBrushIndex = -1;
			string sCurrentBrushGuid = PointerScript.m_Instance.GetCurrentBrushGuid();
			for (int i = 0; i < m_BrushButtons.Count; ++i)
			{
				int iBrushIndexOfButton = m_BrushButtons[i].m_CurrentBrushIndex;
				BrushCatalog.Brush rBrushOfButton = GetBrushByIndex(iBrushIndexOfButton);
				if (rBrushOfButton != null)
				{
					if (rBrushOfButton.m_Guid.ToString().Equals(sCurrentBrushGuid))
					{
						m_ActiveBrushIndex = iBrushIndexOfButton;
						m_ActiveBrushName = m_BrushButtons[i].m_ButtonScript.m_ButtonDescription;
						break;
					}
				}
			}
			UpdateBrushButtonHighlights();

			SetItemMainText(m_ActiveCategoryName, true);
			SetItemExtraText(m_ActiveBrushName, 1);
		}
	}

	/// <summary>
	/// Applies the panel's gaze colour to every button, icon and slider.
	/// </summary>
	protected override void OnUpdateGazeBehavior(Color rPanelColor)
	{
		for (int i = 0; i < m_BrushButtons.Count; ++i)
		{
			m_BrushButtons[i].m_ButtonScript.SetButtonColor(rPanelColor);
		}

		for (int i = 0; i < m_CategoryIconCount; ++i)
		{
			m_CategoryIcons[i].m_ButtonScript.SetButtonColor(rPanelColor);
		}

		for (int i = 0; i < m_Sliders.Count; ++i)
		{
			m_Sliders[i].SetSliderColor(rPanelColor);
		}
	}
}
