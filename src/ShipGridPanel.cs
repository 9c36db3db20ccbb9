/*
 * Draws a ship's airframe grid as a stack of textures, one cell per grid position, and turns mouse
 * input over it into per-cell enter, exit and click events. GenerateGrid must run first: it sizes
 * every texture and builds the ShipGridButtonData cells, which are kept both in a 2D array indexed
 * [x, y] and in a flat list. LoadShipGridButtonData, SetupPartList and UpdatePartsCondition then
 * write cell state and call ApplyTexture only on the textures they changed. Each frame LateUpdate
 * pans and zooms the content, maps the mouse to a cell and calls that cell's hooks before the
 * listeners given to SetupButtonsGridListener. The airship pointer supplies grid types and live
 * part state; without it, GridType stays as ResetGridData left it and conditions are never
 * updated.
 */
using System.Collections.Generic;
using GameData.ShipParts;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

/// <summary>
/// The grid of a ship's airframe drawn as stacked textures, one cell per grid. It keeps a
/// ShipGridButtonData per cell, shows the parts and the grid colours, and reports clicks and
/// hovers on the cells to the listeners it is given.
/// </summary>
public class ShipGridPanel : MonoBehaviour
{
    public enum GridDisplayMode
    {
        Parts,
        Grid
    }

    /// <summary>
    /// The condition icon a part shows; a lower value wins when several apply.
    /// </summary>
    public enum PriorityConditionSprite
    {
        NotAssign,
        Destroyed,
        Rebooting,
        Unpowered
    }

    // Pixels per cell in the grid textures, as ShipGridsTexture draws them.
    private const int GRID_PIXEL_SIZE = 40;

    [SerializeField] private Canvas canvas;
    [SerializeField] private RectTransform gridContent;
    /// <summary>
    /// Size of one cell in UI units. The bonding texture is sized with this value, while the other
    /// textures use GRID_PIXEL_SIZE, so a 10-wide grid with the default 32 gives a 320 px bonding
    /// texture and 400 px for the others.
    /// </summary>
    [SerializeField] private float gridSize = 32;
    [SerializeField] private float minZoom = 0.5f;
    [SerializeField] private float maxZoom = 2f;

    [Header("Textures")]
    [SerializeField] private ShipGridsTexture gridTypeTexture;
    [SerializeField] private ShipGridsTexture floorsGrids;
    [SerializeField] private ShipGridsTexture shipPartsGrids;
    [SerializeField] private ShipGridsTexture bondingGrid;
    [SerializeField] private ShipGridsTexture partConditionGrids;
    [SerializeField] private ShipGridsTexture itemQualityGrids;
    [SerializeField] private ShipGridsTexture itemConditionGrids;
    [SerializeField] private ShipGridsTexture clearanceGrids;
    [SerializeField] private ShipGridsTexture highlightGrids;
    [SerializeField] private ShipGridCanvas rangeCanvas;

    [Header("Colors")]
    [SerializeField] private Color[] gridTypeColors;
    [SerializeField] private Color placeableColor = new Color(0f, 1f, 0f, 0.5f);
    [SerializeField] private Color placeableColor_occupied = new Color(1f, 1f, 0f, 0.5f);
    [SerializeField] private Color unplaceableColor = new Color(0.2f, 0.2f, 0.2f, 0.5f);
    [SerializeField] private Color highlightValid = new Color(0f, 1f, 0f, 0.5f);
    [SerializeField] private Color highlightInvalid = new Color(1f, 0f, 0f, 0.5f);
    [SerializeField] private Color clearanceValid = new Color(0f, 1f, 0f, 0.25f);
    [SerializeField] private Color clearanceInvalid = new Color(1f, 0f, 0f, 0.25f);

    [Header("Sprites")]
    [SerializeField] private Sprite bondingSprite;
    [SerializeField] private Sprite destroyedSprite;
    [SerializeField] private Sprite rebootingSprite;
    [SerializeField] private Sprite unpoweredSprite;

    private AirshipPointer airshipPointer;
    /// <summary>
    /// Starts as 0 x 0, so GetLength gives 0 and every lookup by screen point falls outside before
    /// GenerateGrid runs.
    /// </summary>
    private ShipGridButtonData[,] userGridsData = new ShipGridButtonData[0, 0];
    /// <summary>
    /// The same cells as userGridsData, added row by row (y outer, x inner); LateUpdate treats an
    /// empty list as no grid.
    /// </summary>
    private List<ShipGridButtonData> userGridsDataList = new List<ShipGridButtonData>();
    private UnityAction<int, int> onClickGrid;
    private UnityAction<int, int> onEnterGrid;
    private UnityAction<int, int> onExitGrid;
    private UnityAction onFinished;
    /// <summary>
    /// (-1, -1) means the mouse is over no cell; the code checks only x against -1 as the marker.
    /// </summary>
    private Vector2Int enterGrid = new Vector2Int(-1, -1);
    private bool isScalable;
    private bool isPanning;
    /// <summary>
    /// Mouse and content positions at the moment panning was pressed; LateUpdate moves the content
    /// by the mouse offset from this start instead of adding up per-frame deltas.
    /// </summary>
    private Vector2 panningMouseStart;
    private Vector2 panningContentStart;

    public ShipGridButtonData[,] UserGridsData => userGridsData;
    public List<ShipGridButtonData> UserGridsDataList => userGridsDataList;
    public float GridSize => gridSize;
    public ShipGridsTexture GridTypeTexture => gridTypeTexture;
    public ShipGridsTexture FloorsGrids => floorsGrids;
    public ShipGridsTexture ShipPartsGrids => shipPartsGrids;
    public ShipGridsTexture BondingGrid => bondingGrid;
    public ShipGridsTexture PartConditionGrids => partConditionGrids;
    public ShipGridsTexture ItemQualityGrids => itemQualityGrids;
    public ShipGridsTexture ItemConditionGrids => itemConditionGrids;
    public ShipGridsTexture ClearanceGrids => clearanceGrids;
    public ShipGridsTexture HighlightGrids => highlightGrids;
    public ShipGridCanvas RangeCanvas => rangeCanvas;
    public Sprite BondingSprite => bondingSprite;
    public Color PlaceableColor => placeableColor;
    public Color PlaceableColor_occupied => placeableColor_occupied;
    public Color UnplaceableColor => unplaceableColor;
    public Color HighlightValid => highlightValid;
    public Color HighlightInvalid => highlightInvalid;
    public Color ClearanceValid => clearanceValid;
    public Color ClearanceInvalid => clearanceInvalid;

    /// <summary>
    /// Builds a new array on each access; rangeCanvas is not a ShipGridsTexture and is handled
    /// separately.
    /// </summary>
    private ShipGridsTexture[] AllTextures => new[]
    {
        gridTypeTexture, floorsGrids, shipPartsGrids, bondingGrid, partConditionGrids, itemQualityGrids,
        itemConditionGrids, clearanceGrids, highlightGrids
    };

    public void SetEnableCanvas(bool enable)
    {
        canvas.enabled = enable;
    }

    public void SetupAirshipPointer(AirshipPointer pointer)
    {
        airshipPointer = pointer;
    }

    public void SetOnFinishedCallback(UnityAction callback)
    {
        onFinished = callback;
    }

    /// <summary>
    /// Builds width x length empty cells with the grid types of the pointed ship's frame. A grid
    /// that is not scalable ignores zoom and panning.
    /// </summary>
    public void GenerateGrid(int width, int length, bool isScalable = true)
    {
        this.isScalable = isScalable;
        userGridsData = new ShipGridButtonData[width, length];
        userGridsDataList = new List<ShipGridButtonData>();
        enterGrid = new Vector2Int(-1, -1);

        foreach (var texture in AllTextures)
        {
            // The bonding layer is the only one sized in gridSize units and set up with the extra
            // false argument; every other layer gets GRID_PIXEL_SIZE pixels per cell.
            if (texture == bondingGrid)
            {
                texture.SetupTexture((int)(width * gridSize), (int)(length * gridSize), gridSize);
                texture.SetupImageRenderingSize(0, false);
            }
            else
            {
                texture.SetupTexture(width * GRID_PIXEL_SIZE, length * GRID_PIXEL_SIZE, gridSize);
                texture.SetupImageRenderingSize(0);
            }
        }
        // Range indicators are cleared and the canvas is laid out as width columns of gridSize
        // cells, so its children line up with the texture cells.
        rangeCanvas.DestroyAllGrids();
        rangeCanvas.SetCellSize(Vector2.one * gridSize);
        rangeCanvas.SetConstraintColumn(width);

        Airship airship = airshipPointer != null ? airshipPointer.GetShip() : null;
        // y is the outer loop, so userGridsDataList is filled row by row, while the array is still
        // indexed [x, y].
        for (int y = 0; y < length; y++)
        {
            for (int x = 0; x < width; x++)
            {
                var grid = new ShipGridButtonData(this);
                grid.Pos = new Vector2Int(x, y);
                grid.ResetGridData();
                if (airship != null)
                {
                    grid.GridType = airship.GetPartGridTypeByPos(x, y);
                }
                SetGridColor(grid, grid.GridType);
                userGridsData[x, y] = grid;
                userGridsDataList.Add(grid);
            }
        }
        // Textures are applied once, after every cell has written its colour, rather than once per
        // cell.
        ApplyAllTextures();
    }

    /// <summary>
    /// Resets every cell to the grid types of shipGridData, with no part on it.
    /// </summary>
    public void LoadShipGridButtonData(int width, int length, ShipGridData shipGridData)
    {
        // Both loops are capped by the given size and by the existing array, so a larger width or
        // length cannot index past the grid. Cells outside width x length are left unchanged, and
        // GenerateGrid must have built the array first.
        for (int x = 0; x < width && x < userGridsData.GetLength(0); x++)
        {
            for (int y = 0; y < length && y < userGridsData.GetLength(1); y++)
            {
                var grid = userGridsData[x, y];
                grid.ResetGridData();
                grid.GridType = shipGridData.GetPartGrid(x, y);
                SetGridColor(grid, grid.GridType);
            }
        }
        ApplyAllTextures();
    }

    /// <summary>
    /// Each call replaces all three listeners, so any argument that is left out clears the listener
    /// set before.
    /// </summary>
    public void SetupButtonsGridListener(UnityAction<int, int> onClick = null, UnityAction<int, int> onEnter = null, UnityAction<int, int> onExit = null)
    {
        onClickGrid = onClick;
        onEnterGrid = onEnter;
        onExitGrid = onExit;
    }

    /// <summary>
    /// Grid mode hides every part layer and the range canvas, leaving only the grid type colours.
    /// Neither mode touches the clearance or highlight layers.
    /// </summary>
    public void ChangeDisplayMode(GridDisplayMode mode)
    {
        bool isParts = mode == GridDisplayMode.Parts;
        shipPartsGrids.SetEnable(isParts);
        floorsGrids.SetEnable(isParts);
        bondingGrid.SetEnable(isParts);
        partConditionGrids.SetEnable(isParts);
        itemQualityGrids.SetEnable(isParts);
        itemConditionGrids.SetEnable(isParts);
        rangeCanvas.SetCanvasActive(isParts);
        gridTypeTexture.SetEnable(true);
    }

    /// <summary>
    /// Puts every saved part on its cells.
    /// </summary>
    public void SetupPartList(List<PartSaveData> partList)
    {
        foreach (var partSave in partList)
        {
            // A part ID that PartManager does not know is skipped silently, and the rest of the
            // list is still placed.
            BasePartData partData = PartManager.Inst.GetPartData(partSave.PartID);
            if (partData == null)
            {
                continue;
            }
            SetPartGrid(partSave.PosX, partSave.PosY, partData, partSave.Orientation, partSave.UUID);
        }
        // All textures are applied once after every part is placed, and only then are conditions
        // read, so the condition icons go onto cells that already hold their part.
        ApplyAllTextures();
        UpdatePartsCondition();
    }

    /// <summary>
    /// Marks the cells a part covers, anchored at (x, y), and draws its icon.
    /// </summary>
    public void SetPartGrid(int x, int y, BasePartData partData, OrientationTypes orientation, int uuid)
    {
        // Passing false means a part reaching past the edge still marks the cells that lie inside,
        // instead of being rejected with null.
        var grids = GetGridDataFromOrientation(x, y, partData.SizeX, partData.SizeY, orientation, false);
        foreach (var grid in grids)
        {
            grid.Orientation = orientation;
            // Every covered cell, the anchor included, points back to the anchor through
            // Dependency and shares the part's UUID and data.
            grid.Dependency = new Vector2Int(x, y);
            grid.UUID = uuid;
            grid.Part = partData;
        }
        // Only the anchor cell gets the PartId, the icon and, for weapons, the range indicator.
        // The anchor itself must lie inside the grid, or this index throws.
        var origin = userGridsData[x, y];
        origin.PartId = partData.Id;
        origin.SetIconSprite(IconSpriteManager.Inst.GetPartGrid(partData.PartType, GameItemManager.Inst.GetSpriteByID(partData.Id)));
        if (partData.PartType == PartTypes.Weapon)
        {
            origin.SetRangeIndicatorImage();
        }
    }

    /// <summary>
    /// The cells a sizeX x sizeY part anchored at (x, y) covers, turned by orientation. When
    /// isNullOutOfBound is set, a part reaching past the grid gives null; otherwise only the cells
    /// inside are returned.
    /// </summary>
    public List<ShipGridButtonData> GetGridDataFromOrientation(int x, int y, int sizeX, int sizeY, OrientationTypes orientation, bool isNullOutOfBound = true)
    {
        var grids = new List<ShipGridButtonData>();
        for (int i = 0; i < sizeX; i++)
        {
            for (int j = 0; j < sizeY; j++)
            {
                // With the unlisted orientation the part extends toward +x and +y. For example,
                // sizeX 2 and sizeY 3 anchored at (5, 5) cover x 5..7 and y 4..5 for Starboard, x
                // 4..5 and y 3..5 for Stern, and x 3..5 and y 5..6 for Port. The anchor (i = j =
                // 0) is always the first cell.
                int gridX = x + i;
                int gridY = y + j;
                switch (orientation)
                {
                    case OrientationTypes.Starboard:
                        gridX = x + j;
                        gridY = y - i;
                        break;
                    case OrientationTypes.Stern:
                        gridX = x - i;
                        gridY = y - j;
                        break;
                    case OrientationTypes.Port:
                        gridX = x - j;
                        gridY = y + i;
                        break;
                }
                // With isNullOutOfBound, one cell out of range discards the whole result;
                // otherwise that cell is just dropped. A size of 0 gives an empty list.
                if (gridX < 0 || gridY < 0 || gridX >= userGridsData.GetLength(0) || gridY >= userGridsData.GetLength(1))
                {
                    if (isNullOutOfBound)
                    {
                        return null;
                    }
                    continue;
                }
                grids.Add(userGridsData[gridX, gridY]);
            }
        }
        return grids;
    }

    public void SetGridColor(ShipGridButtonData grid, GridTypes gridType)
    {
        int index = (int)gridType;
        // A null colour array, or one shorter than the enum value, gives a transparent background
        // rather than an index error.
        grid.SetBGColor(gridTypeColors != null && index < gridTypeColors.Length ? gridTypeColors[index] : Color.clear);
    }

    public void DisplayGridsPlaceableColorFromSelectedPartType(PartTypes partType)
    {
        foreach (var grid in userGridsDataList)
        {
            grid.DisplayGridPlaceableColorFromSelectedPartType(partType);
        }
        // Only the grid type texture is applied, since the placeable colours are drawn on that
        // layer.
        gridTypeTexture.ApplyTexture();
    }

    public void RestoreGridsOriginalColor()
    {
        // Does nothing when no grid exists, so it can be called before GenerateGrid or after
        // DestroyAllGrids.
        if (userGridsDataList.Count == 0)
        {
            return;
        }
        foreach (var grid in userGridsDataList)
        {
            grid.RestoreGridOriginalColor();
            grid.HighlightSelect(false, true);
        }
        gridTypeTexture.ApplyTexture();
        highlightGrids.ApplyTexture();
    }

    /// <summary>
    /// Shows on each part the worst of its states and keeps the damage and repair flashes running.
    /// </summary>
    public void UpdatePartsCondition()
    {
        // Without a pointed ship or its parts array, the cells keep their last shown state.
        if (airshipPointer == null || airshipPointer.GetShip() == null || airshipPointer.GetShip().PartSystem.Parts == null)
        {
            return;
        }
        var parts = airshipPointer.GetShip().PartSystem.Parts;
        bool isConditionChanged = false;
        bool isHighlightChanged = false;
        foreach (var grid in userGridsDataList)
        {
            // Only anchor cells that hold a part and lie inside the ship's parts array are read,
            // so each part's state is handled once. The array is indexed by the same x, y as the
            // cells.
            if (grid.Part == null || grid.IsDependencyGrid || grid.Pos.x >= parts.GetLength(0) || grid.Pos.y >= parts.GetLength(1))
            {
                continue;
            }
            GenericPart part = parts[grid.Pos.x, grid.Pos.y];
            if (part == null)
            {
                continue;
            }
            grid.PartState = part.State;
            grid.IsPowered = part.IsPowered;
            grid.SetCurrentIntegrity(part.CurrentIntegrity);

            // Destroyed outranks Rebooting, which outranks Unpowered, so a destroyed part that
            // also has no power shows only the destroyed icon. A working, powered part clears the
            // icon to null.
            var condition = PriorityConditionSprite.NotAssign;
            if (part.State == PartStates.Destroyed)
            {
                condition = PriorityConditionSprite.Destroyed;
            }
            else if (part.State == PartStates.Rebooting)
            {
                condition = PriorityConditionSprite.Rebooting;
            }
            else if (!part.IsPowered)
            {
                condition = PriorityConditionSprite.Unpowered;
            }
            // The icon is redrawn only when the chosen condition differs from the cell's last one,
            // and the condition texture is applied only if at least one cell changed.
            if (condition != grid.CurrentPriorityConditionSprite)
            {
                grid.CurrentPriorityConditionSprite = condition;
                grid.UpdateConditionIconSprite(condition switch
                {
                    PriorityConditionSprite.Destroyed => destroyedSprite,
                    PriorityConditionSprite.Rebooting => rebootingSprite,
                    PriorityConditionSprite.Unpowered => unpoweredSprite,
                    _ => null
                });
                isConditionChanged = true;
            }
        }
        // Flash updates run on every cell, empty ones included, and any cell reporting a change
        // makes the highlight texture apply once.
        foreach (var grid in userGridsDataList)
        {
            isHighlightChanged |= grid.UpdateFlashHighlightCoroutine();
        }
        if (isConditionChanged)
        {
            partConditionGrids.ApplyTexture();
        }
        if (isHighlightChanged)
        {
            highlightGrids.ApplyTexture();
        }
    }

    public void DestroyAllGrids()
    {
        // The textures are not cleared here; LateUpdate stops handling input because the list is
        // now empty.
        userGridsData = new ShipGridButtonData[0, 0];
        userGridsDataList = new List<ShipGridButtonData>();
        enterGrid = new Vector2Int(-1, -1);
        rangeCanvas.DestroyAllGrids();
    }

    public void ResetShipGridZoomAndPanning()
    {
        // Also ends any drag in progress, so the next LateUpdate does not move the content back
        // toward the old drag offset.
        isPanning = false;
        gridContent.localScale = Vector3.one;
        gridContent.anchoredPosition = Vector2.zero;
    }

    public void OnPressPanning()
    {
        // Panning is never started on a grid built as not scalable.
        if (!isScalable)
        {
            return;
        }
        isPanning = true;
        panningMouseStart = Mouse.current.position.ReadValue();
        panningContentStart = gridContent.anchoredPosition;
    }

    public void OnReleasePanning()
    {
        isPanning = false;
    }

    /// <summary>
    /// Runs after the editors' Update, so a click finds their mouse state of this frame.
    /// </summary>
    private void LateUpdate()
    {
        // Skips everything before GenerateGrid, after DestroyAllGrids, or while the canvas is
        // hidden.
        if (userGridsDataList.Count == 0 || !canvas.enabled)
        {
            return;
        }
        Vector2 mousePosition = Mouse.current.position.ReadValue();
        if (isScalable)
        {
            if (isPanning)
            {
                gridContent.anchoredPosition = panningContentStart + (mousePosition - panningMouseStart);
            }
            float scroll = Mouse.current.scroll.ReadValue().y;
            if (scroll != 0)
            {
                // Each frame with any scroll moves the zoom by a fixed 0.1 step whatever the
                // scroll amount. For example, a scale of 1.95 scrolled up becomes 2.05 and is
                // clamped to maxZoom 2. Only the x scale is read, and x and y are set together.
                float zoom = Mathf.Clamp(gridContent.localScale.x + Mathf.Sign(scroll) * 0.1f, minZoom, maxZoom);
                gridContent.localScale = new Vector3(zoom, zoom, 1);
            }
        }

        // The hovered cell is found after this frame's pan and zoom, so it matches the content as
        // it is drawn now.
        Vector2Int hoverGrid = GetGridFromScreenPoint(mousePosition);
        if (hoverGrid != enterGrid)
        {
            // The old cell always gets its exit before the new cell gets its enter. Moving off the
            // grid sends only the exit, and enterGrid becomes (-1, -1).
            if (enterGrid.x != -1)
            {
                userGridsData[enterGrid.x, enterGrid.y].OnExitGrid();
                onExitGrid?.Invoke(enterGrid.x, enterGrid.y);
            }
            enterGrid = hoverGrid;
            if (enterGrid.x != -1)
            {
                userGridsData[enterGrid.x, enterGrid.y].OnEnterGrid();
                onEnterGrid?.Invoke(enterGrid.x, enterGrid.y);
            }
        }
        // Left and right presses both count. The cell's own press hook runs even without a click
        // listener, but onFinished fires only after a click listener has run.
        if (enterGrid.x != -1 && (Mouse.current.leftButton.wasPressedThisFrame || Mouse.current.rightButton.wasPressedThisFrame))
        {
            userGridsData[enterGrid.x, enterGrid.y].OnPressGrid();
            if (onClickGrid != null)
            {
                onClickGrid.Invoke(enterGrid.x, enterGrid.y);
                onFinished?.Invoke();
            }
        }
    }

    private Vector2Int GetGridFromScreenPoint(Vector2 screenPoint)
    {
        RectTransform rect = gridTypeTexture.Rect;
        // A null camera is passed, which suits a screen-space overlay canvas. Failing to map the
        // point counts as no cell.
        if (rect == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPoint, null, out Vector2 localPoint))
        {
            return new Vector2Int(-1, -1);
        }
        // The local point's fraction across the rect, times the cell count, floored. For example,
        // 130 units from the left of a 400-wide rect over 10 columns gives 3.25, which becomes
        // column 3. Rows count up from yMin, so row 0 is the bottom row.
        int x = Mathf.FloorToInt((localPoint.x - rect.rect.xMin) / rect.rect.width * userGridsData.GetLength(0));
        int y = Mathf.FloorToInt((localPoint.y - rect.rect.yMin) / rect.rect.height * userGridsData.GetLength(1));
        // Points outside the rect give a negative index or one at least the count, and map to no
        // cell.
        if (x < 0 || y < 0 || x >= userGridsData.GetLength(0) || y >= userGridsData.GetLength(1))
        {
            return new Vector2Int(-1, -1);
        }
        return new Vector2Int(x, y);
    }

    private void ApplyAllTextures()
    {
        foreach (var texture in AllTextures)
        {
            texture.ApplyTexture();
        }
    }
}
