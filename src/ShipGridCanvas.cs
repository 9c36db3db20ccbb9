/*
 * Builds and recycles grid cells cloned from gridTemplate under this object and hands back each
 * cell's Image. Cell size and column count are read when a cell is created, so SetCellSize and
 * SetConstraintColumn must be called first. CreateGrid lays cells out in rows of constraintCount,
 * while CreateEmptyGrid and the hide methods move cells to hidePos instead of deactivating them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShipGridCanvas : MonoBehaviour
{
	#region Field
	[SerializeField] private Canvas canvas;
	[SerializeField] private ShipGridTemplate gridTemplate;

	private List<ShipGridTemplate> grids;
	private Vector2 gridSize;
	private static readonly Vector2 hidePos = new Vector2(-10000, -10000);

	private RectTransform rectTransform;
	public RectTransform RectTransform { get => rectTransform; set => rectTransform = value; }

	/// <summary>
	/// Columns per row; CreateGrid divides by it, so it must not be zero.
	/// </summary>
	private int constraintCount = 1;
	#endregion

	private void Awake()
    {
		grids = new List<ShipGridTemplate>();
		rectTransform = GetComponent<RectTransform>();
	}

    #region Call Function
    public void SetCanvasActive(bool active)
	{
		if (canvas.enabled != active)
        {
			canvas.enabled = active;
        }
	}

	public void SetCellSize(Vector2 size)
    {
		gridSize = size;
    }

	public void SetConstraintColumn(int column)
    {
		constraintCount = column;
    }

	/// <summary>
	/// Reuses the first inactive cell as it is, without resizing or moving it; only a new cell is
	/// placed, with a zero pivot so anchoredPosition sets its bottom-left corner.
	/// </summary>
	public Image CreateGridFromPool(int posX, int posY)
	{
		foreach (var grid in grids)
        {
			if (!grid.gameObject.activeInHierarchy)
			{
				grid.gameObject.SetActive(true);
				return grid.Image;
			}
        }

		var newGrid = InstantiateGrid();

		newGrid.name = grids.Count.ToString();
		newGrid.RectTransform.sizeDelta = gridSize;
		newGrid.RectTransform.pivot = Vector2.zero;
		newGrid.RectTransform.anchoredPosition = new Vector2(posX * gridSize.x, posY * gridSize.y);

		return newGrid.Image;
	}

	public Image CreateGrid(int index)
	{
		if (grids.Count > index)
		{
			grids[index].RectTransform.sizeDelta = gridSize;
			// With 4 columns and 32x32 cells, index 6 is column 2, row 1, at (64, 32).
			grids[index].RectTransform.anchoredPosition = new Vector2((index % constraintCount) * gridSize.x, (index / constraintCount) * gridSize.y);

			return grids[index].Image;
		}

		// New cells are appended to grids, so grids[index] matches this cell only when indexes are
		// requested in order from 0.
		var newGrid = InstantiateGrid();

		newGrid.name = index.ToString();
		newGrid.RectTransform.sizeDelta = gridSize;
		newGrid.RectTransform.anchoredPosition = new Vector2((index % constraintCount) * gridSize.x, (index / constraintCount) * gridSize.y);

		return newGrid.Image;
	}

	public Image CreateEmptyGrid(int index)
	{
		if (grids.Count > index)
		{
			grids[index].RectTransform.sizeDelta = gridSize;
			grids[index].RectTransform.anchoredPosition = hidePos;

			return grids[index].Image;
		}

		var newGrid = InstantiateGrid();
		newGrid.name = index.ToString();
		newGrid.RectTransform.sizeDelta = gridSize;
		newGrid.RectTransform.anchoredPosition = hidePos;

		newGrid.Image.enabled = false;

		return newGrid.Image;
	}

	public void HideGridsAfterIndex(int index)
    {
        for (int i = index; i < grids.Count; i++)
        {
			HideGridsIndex(i);
        }
	}

	public void HideGridsIndex(int index)
    {
        if (grids[index].RectTransform.anchoredPosition != hidePos)
        {
			grids[index].RectTransform.anchoredPosition = hidePos;
		}
    }

	public void DestroyAllGrids()
	{
		// Every child is destroyed, not only grids; Destroy is deferred to the end of the frame,
		// so childCount holds steady during the loop.
		for (int i = 0; i < transform.childCount; i++)
		{
			Destroy(transform.GetChild(i).gameObject);
		}

		grids.Clear();
	}
	#endregion

	#region Private Function
	private ShipGridTemplate InstantiateGrid()
	{
		var newGrid = Instantiate(gridTemplate, this.transform);
		newGrid.enabled = false;
		grids.Add(newGrid);

		return newGrid;
	}
	#endregion
}
