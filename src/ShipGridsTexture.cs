/*
 * Builds one Texture2D for a ship layout in which each grid cell owns a 40×40 pixel block, and
 * paints parts, floors, condition, durability, quality and bonding overlays into it by copying
 * sprite pixels, rotated or shifted per orientation. SetupTexture must run before any painting and
 * before SetupImageRenderingSize, since they read the texture and the gridSize it stores. Painting
 * calls only change pixel data; ApplyTexture raises a flag and LateUpdate uploads once, so any
 * number of writes in a frame cost one Apply. For orientations other than Bow a footprint extends
 * from its anchor cell toward lower x or y, so several painters move the anchor by the footprint
 * size before computing pixel positions.
 */
using Fusion;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class ShipGridsTexture : MonoBehaviour
{
	[SerializeField]
	private RawImage rawImage;

	private RectTransform rect;

	/// <summary>
	/// Created by SetupTexture; every painting method writes into it, so none of them may run
	/// before SetupTexture.
	/// </summary>
	private Texture2D texture;

	/// <summary>
	/// On-screen size of one cell in UI units, kept from SetupTexture; SetupImageRenderingSize
	/// scales by gridSize / GRID_PIXEL_SIZE, while SetBondingPixel uses it directly as a pixel
	/// length.
	/// </summary>
	private float gridSize;

	/// <summary>
	/// Set by ApplyTexture and cleared in LateUpdate after the upload.
	/// </summary>
	private bool isMarkUpdate;

	public RectTransform Rect
	{
		get { return rect; }
	}

	public RawImage RawImage
	{
		get { return rawImage; }
	}

	/// <summary>
	/// Pixel edge of one grid cell in the texture; cell (x, y) starts at pixel (x * 40, y * 40).
	/// </summary>
	protected static int GRID_PIXEL_SIZE = 40;

	/// <summary>
	/// Transparent block of one cell, reused by both SetEmptyPixel overloads to clear cells.
	/// </summary>
	private Color32[] gridAlpha = new Color32[GRID_PIXEL_SIZE * GRID_PIXEL_SIZE];

	/// <summary>
	/// Scratch block refilled by SetColorPixel on each call, so the previous call's colour is
	/// overwritten.
	/// </summary>
	private Color32[] gridColor = new Color32[GRID_PIXEL_SIZE * GRID_PIXEL_SIZE];

	private void Awake()
	{
		// The buffer is only ever read after this, so filling it once here is enough.
		Array.Fill(gridAlpha, new Color32(0, 0, 0, 0));
		if (rawImage == null)
		{
			// Falls back to the sibling RawImage when none is assigned; RequireComponent ensures
			// one exists.
			rawImage = GetComponent<RawImage>();
		}

		rect = GetComponent<RectTransform>();
	}

	private void LateUpdate()
	{
		if (isMarkUpdate)
		{
			// Uploads every pixel write made since ApplyTexture was called in one call; resetting
			// the flag makes later frames skip the upload until ApplyTexture is called again.
			texture.Apply();
			isMarkUpdate = false;
		}
	}

	/// <summary>
	/// Create grid texture
	/// </summary>
	public void SetupTexture(int width, int height, float gridSize, Color32[] alphaColors = null)
	{
		this.gridSize = gridSize;

		// Without supplied colours the texture starts fully transparent; a supplied array fills
		// the whole texture row by row from the lower-left corner, so it needs width × height
		// entries.
		if (alphaColors == null)
		{
			alphaColors = new Color32[width * height];
			Array.Fill(alphaColors, new Color32(0, 0, 0, 0));
		}

		texture = new Texture2D(width, height);
		texture.SetPixels32(0, 0, width, height, alphaColors);
		// Uploaded at once rather than through the LateUpdate flag, so the new texture shows as
		// soon as it is assigned.
		texture.Apply();
		rawImage.texture = texture;
	}

	public void SetupImageRenderingSize(int offsetY, bool isScale = true)
	{
		if (isScale)
		{
			// Maps texture pixels to UI units: with gridSize 20, a 400×200 texture gets a 200×100
			// rect, so each 40-pixel cell shows at 20 units.
			float factor = gridSize / GRID_PIXEL_SIZE;
			rect.sizeDelta = new Vector2(texture.width * factor, texture.height * factor);
		}
		else
		{
			rect.sizeDelta = new Vector2(texture.width, texture.height);
		}

		// The vertical shift counts in half cells: offsetY 3 with gridSize 20 lifts the image by
		// 30 units.
		rect.anchoredPosition = new Vector2(0, offsetY * (gridSize / 2));
	}

	/// <param name="x">Grid x</param>
	/// <param name="y">Grid y</param>
	public void SetPartPixel(int x, int y, int sizeX, int sizeY, Sprite sprite, OrientationTypes orientation)
	{
		//Empty pixel
		if (sprite == null)
		{
			// A null sprite clears only the anchor cell, not the rest of the footprint.
			SetEmptyPixel(x, y);
			return;
		}

		Rect spriteGrid = sprite.textureRect;
		// Reads only the sprite's rectangle inside its texture, which may hold other sprites;
		// GetPixels needs that texture to be readable.
		Color[] pixels =
			sprite.texture.GetPixels((int)spriteGrid.x, (int)spriteGrid.y, (int)spriteGrid.width,
				(int)spriteGrid.height);

		int spriteSizeX = (int)spriteGrid.size.x;
		int spriteSizeY = (int)spriteGrid.size.y;

		int setSizeX = 0;
		int setSizeY = 0;
		int offsetX = 0;
		int offsetY = 0;

		// The Starboard and Port rotations swap width and height, which is why those cases below
		// swap the block sizes and the offset axes.
		Color[] rotateTexture = RotateTextureGrid(pixels, (int)spriteGrid.width, (int)spriteGrid.height, orientation);

		switch (orientation)
		{
			case OrientationTypes.Bow:
				offsetX = (int)sprite.textureRectOffset.x;
				offsetY = (int)sprite.textureRectOffset.y;
				setSizeX = spriteSizeX;
				setSizeY = spriteSizeY;
				break;

			case OrientationTypes.Starboard:
				offsetX = (int)sprite.textureRectOffset.y;
				offsetY = (int)sprite.textureRectOffset.x;
				setSizeX = spriteSizeY;
				setSizeY = spriteSizeX;
				// The Starboard footprint runs downward from the anchor, so y moves to its lowest
				// row: sizeX 3 anchored at row 5 draws from row 3.
				y -= (sizeX - 1);
				break;

			case OrientationTypes.Stern:
				offsetX = (int)sprite.textureRectOffset.x;
				offsetY = (int)sprite.textureRectOffset.y;
				setSizeX = spriteSizeX;
				setSizeY = spriteSizeY;
				// Stern moves the anchor to the footprint's lower-left cell: sizeX 2, sizeY 3
				// anchored at (4, 6) draws from (3, 4).
				x -= (sizeX - 1);
				y -= (sizeY - 1);
				break;

			case OrientationTypes.Port:
				// Port turns the vertical trim offset into a horizontal one measured from the
				// cell's right edge: offset.y 5 and height 30 give 40 − 35 = 5.
				offsetX = GRID_PIXEL_SIZE - ((int)sprite.textureRectOffset.y + (int)spriteGrid.height);
				offsetY = (int)sprite.textureRectOffset.x;
				setSizeX = spriteSizeY;
				setSizeY = spriteSizeX;
				break;
		}

		// Pixel origin is the cell start plus the trim offset: Bow, x 2, offset 4 gives 84; the
		// block is setSizeX × setSizeY, matching the rotated array.
		int gridCenterX = x * GRID_PIXEL_SIZE + offsetX;
		int gridCenterY = y * GRID_PIXEL_SIZE + offsetY;

		texture.SetPixels(gridCenterX, gridCenterY, setSizeX, setSizeY, rotateTexture);
	}

	public void SetFloorPixel(int x, int y, int sizeX, int sizeY, Sprite sprite, OrientationTypes orientation)
	{
		//Empty pixel
		if (sprite == null)
		{
			SetEmptyPixel(x, y);
			return;
		}

		Rect spriteGrid = sprite.textureRect;
		Color[] pixels =
			sprite.texture.GetPixels((int)spriteGrid.x, (int)spriteGrid.y, (int)spriteGrid.width,
				(int)spriteGrid.height);

		int spriteSizeX = (int)spriteGrid.size.x;
		int spriteSizeY = (int)spriteGrid.size.y;

		// The floor sprite is never rotated; orientation only moves the anchor to the footprint's
		// lower-left cell, matching the layout SetEmptyPixel clears.
		switch (orientation)
		{
			case OrientationTypes.Starboard:
				y -= (sizeX - 1);
				break;

			case OrientationTypes.Stern:
				x -= (sizeX - 1);
				y -= (sizeY - 1);
				break;

			case OrientationTypes.Port:
				x -= (sizeY - 1);
				break;

			case OrientationTypes.Bow:
				break;
		}

		int gridCenterX = x * GRID_PIXEL_SIZE + (int)sprite.textureRectOffset.x;
		int gridCenterY = y * GRID_PIXEL_SIZE + (int)sprite.textureRectOffset.y;

		texture.SetPixels(gridCenterX, gridCenterY, spriteSizeX, spriteSizeY, pixels);
	}

	/// <summary>
	/// Draw damage border pixel
	/// </summary>
	public void SetPartConditionPixel(int x, int y, int sizeX, int sizeY, Sprite sprite,
		OrientationTypes orientation)
	{
		//Clear old condition
		SetEmptyPixel(x, y, sizeX, sizeY, orientation);

		if (sprite == null)
		{
			// A null sprite leaves the footprint just cleared.
			return;
		}

		Texture2D spriteTexture = sprite.texture;
		// Reads the whole texture behind the sprite, not its rect, and uses that texture's width
		// and height as the block size.
		Color32[] pixels = sprite.texture.GetPixels32();

		int spriteX = spriteTexture.width;
		int spriteY = spriteTexture.height;

		int gridX = x * GRID_PIXEL_SIZE;
		int gridY = y * GRID_PIXEL_SIZE;

		// Centres the block on the footprint by half the gap between footprint and sprite size,
		// added along axes where the footprint extends upward or rightward from the anchor and
		// subtracted where it extends the other way; Bow, sizeX 2, 60-pixel-wide texture gives
		// gridX += (80 − 60) / 2 = 10.
		switch (orientation)
		{
			case OrientationTypes.Bow:
				gridX += (GRID_PIXEL_SIZE * sizeX - spriteX) / 2;
				gridY += (GRID_PIXEL_SIZE * sizeY - spriteY) / 2;
				break;

			case OrientationTypes.Starboard:
				gridX += (GRID_PIXEL_SIZE * sizeY - spriteX) / 2;
				gridY -= (GRID_PIXEL_SIZE * sizeX - spriteY) / 2;
				break;

			case OrientationTypes.Stern:
				gridX -= (GRID_PIXEL_SIZE * sizeX - spriteX) / 2;
				gridY -= (GRID_PIXEL_SIZE * sizeY - spriteY) / 2;
				break;

			case OrientationTypes.Port:
				gridX -= (GRID_PIXEL_SIZE * sizeY - spriteX) / 2;
				gridY += (GRID_PIXEL_SIZE * sizeX - spriteY) / 2;
				break;
		}

		texture.SetPixels32(gridX, gridY, spriteX, spriteY, pixels);
	}

	public void SetPartDurabilityPixel(int x, int y, int sizeX, int sizeY, Sprite sprite, OrientationTypes orientation,
		int offsetX)
	{
		// Unlike the condition and quality painters, nothing is cleared first, so a null sprite
		// leaves earlier pixels in place.
		if (sprite == null)
		{
			return;
		}

		Rect spriteGrid = sprite.textureRect;
		Color[] pixels =
			sprite.texture.GetPixels((int)spriteGrid.x, (int)spriteGrid.y, (int)spriteGrid.width,
				(int)spriteGrid.height);

		int spriteX = (int)spriteGrid.size.x;
		int spriteY = (int)spriteGrid.size.y;

		int offX = 0;
		int offY = 0;

		// offX and offY are half the footprint's pixel extent, with axes swapped for the rotated
		// orientations.
		switch (orientation)
		{
			case OrientationTypes.Bow:
				offX = GRID_PIXEL_SIZE * sizeX / 2;
				offY = GRID_PIXEL_SIZE * sizeY / 2;
				break;

			case OrientationTypes.Starboard:
				offX = GRID_PIXEL_SIZE * sizeY / 2;
				offY = GRID_PIXEL_SIZE * sizeX / 2;
				y -= (sizeX - 1);
				break;

			case OrientationTypes.Stern:
				offX = GRID_PIXEL_SIZE * sizeX / 2;
				offY = GRID_PIXEL_SIZE * sizeY / 2;
				x -= (sizeX - 1);
				y -= (sizeY - 1);
				break;

			case OrientationTypes.Port:
				offX = GRID_PIXEL_SIZE * sizeY / 2;
				offY = GRID_PIXEL_SIZE * sizeX / 2;
				x -= (sizeY - 1);
				break;
		}

		// Centres the sprite on the footprint, then shifts it by offsetX: Bow at (2, 1), sizeX 2,
		// sizeY 1, 20×10 sprite, offsetX 0 gives 80 + 40 − 10 = 110 and 40 + 20 − 5 = 55.
		int centerX = x * GRID_PIXEL_SIZE + offX - spriteX / 2 + offsetX;
		int centerY = y * GRID_PIXEL_SIZE + offY - spriteY / 2;

		texture.SetPixels(centerX, centerY, spriteX, spriteY, pixels);
	}


	/// <summary>
	/// Draw quality border pixel
	/// </summary>
	public void SetItemQualityPixel(int x, int y, int sizeX, int sizeY, Sprite sprite,
		OrientationTypes orientation)
	{
		//Clear old condition
		SetEmptyPixel(x, y, sizeX, sizeY, orientation);

		if (sprite == null)
		{
			return;
		}

		Rect spriteGrid = sprite.textureRect;
		Color[] pixels =
			sprite.texture.GetPixels((int)spriteGrid.x, (int)spriteGrid.y, (int)spriteGrid.width,
				(int)spriteGrid.height);

		int spriteWidth = (int)spriteGrid.size.x;
		int spriteHeight = (int)spriteGrid.size.y;

		int offsetX = (int)sprite.textureRectOffset.x;
		int offsetY = (int)sprite.textureRectOffset.y;

		// Bow has no case here and keeps the anchor unchanged.
		switch (orientation)
		{
			case OrientationTypes.Starboard:
				y -= (sizeX - 1);
				break;

			case OrientationTypes.Stern:
				x -= (sizeX - 1);
				y -= (sizeY - 1);
				break;

			case OrientationTypes.Port:
				x -= (sizeY - 1);
				break;
		}

		int gridCenterX = x * GRID_PIXEL_SIZE + offsetX;
		int gridCenterY = y * GRID_PIXEL_SIZE + offsetY;

		texture.SetPixels(gridCenterX, gridCenterY, spriteWidth, spriteHeight, pixels);
	}

	public void SetBondingPixel(int x, int y, int sizeX, int sizeY, Sprite sprite, OrientationTypes orientation)
	{
		int borderSizeX = 0;
		int borderSizeY = 0;

		// The border is measured in gridSize units, not GRID_PIXEL_SIZE, with sides swapped for
		// Starboard and Port.
		switch (orientation)
		{
			case OrientationTypes.Bow:
			case OrientationTypes.Stern:
				borderSizeX = (int)(sizeX * gridSize);
				borderSizeY = (int)(sizeY * gridSize);
				break;

			case OrientationTypes.Starboard:
			case OrientationTypes.Port:
				borderSizeX = (int)(sizeY * gridSize);
				borderSizeY = (int)(sizeX * gridSize);
				break;
		}

		Color32[] borderPixels = new Color32[borderSizeX * borderSizeY];
		// The sprite is read without a null check, so callers must pass one.
		Color32[] spritePixel = sprite.texture.GetPixels32();
		// Sampled colours come from the sprite's whole texture: the inside uses pixel (4, 4), the
		// frame its first pixel.
		Array.Fill(borderPixels, sprite.texture.GetPixel(4, 4));

		for (int i = 0; i < borderSizeY; i++)
		{
			for (int j = 0; j < borderSizeX; j++)
			{
				// Paints a two-pixel frame: with a 40×20 block, rows 0–1 and 18–19 and columns 0–1
				// and 38–39 take the frame colour.
				if (i < 2 || i > borderSizeY - 3 || j < 2 || j > borderSizeX - 3)
				{
					borderPixels[j + i * borderSizeX] = spritePixel[0];
				}
			}
		}

		switch (orientation)
		{
			case OrientationTypes.Starboard:
				y -= (sizeX - 1);
				break;

			case OrientationTypes.Stern:
				x -= (sizeX - 1);
				y -= (sizeY - 1);
				break;

			case OrientationTypes.Port:
				x -= (sizeY - 1);
				break;
		}

		// Positions also use gridSize, so the block lines up with cells only when gridSize equals
		// GRID_PIXEL_SIZE.
		var gridCenterX = (int)(x * gridSize);
		var gridCenterY = (int)(y * gridSize);
		texture.SetPixels32(gridCenterX, gridCenterY, borderSizeX, borderSizeY, borderPixels);
	}

	public void SetEmptyPixel(int x, int y)
	{
		texture.SetPixels32(x * GRID_PIXEL_SIZE, y * GRID_PIXEL_SIZE, GRID_PIXEL_SIZE, GRID_PIXEL_SIZE, gridAlpha);
	}

	public void SetEmptyPixel(int x, int y, int sizeX, int sizeY, OrientationTypes orientation)
	{
		int gridX = 0;
		int gridY = 0;
		// Walks every footprint cell from the anchor: Starboard with sizeX 3, sizeY 2 at (5, 5)
		// clears columns 5–6 and rows 5 down to 3.
		for (int i = 0; i < sizeX; i++)
		{
			for (int j = 0; j < sizeY; j++)
			{
				switch (orientation)
				{
					case OrientationTypes.Bow:
						gridX = x + i;
						gridY = y + j;
						break;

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

				texture.SetPixels32(gridX * GRID_PIXEL_SIZE, gridY * GRID_PIXEL_SIZE, GRID_PIXEL_SIZE, GRID_PIXEL_SIZE,
					gridAlpha);
			}
		}
	}

	public void SetColorPixel(int x, int y, Color32 color)
	{
		Array.Fill(gridColor, color);
		texture.SetPixels32(x * GRID_PIXEL_SIZE, y * GRID_PIXEL_SIZE, GRID_PIXEL_SIZE, GRID_PIXEL_SIZE, gridColor);
	}

	/// <summary>
	/// The array must hold at least 40 × 40 colours, read row by row from the cell's lower-left
	/// corner.
	/// </summary>
	public void SetColorPixel(int x, int y, Color32[] color)
	{
		texture.SetPixels32(x * GRID_PIXEL_SIZE, y * GRID_PIXEL_SIZE, GRID_PIXEL_SIZE, GRID_PIXEL_SIZE, color);
	}

	public void ApplyTexture()
	{
		// Only flags the texture; the upload happens in LateUpdate, so writes from the same frame
		// share one Apply.
		isMarkUpdate = true;
	}

	public void SetEnable(bool enable)
	{
		// Writes only on a change, leaving the component untouched when the state already matches.
		if (rawImage.enabled != enable)
		{
			rawImage.enabled = enable;
		}
	}

	public bool IsEnable()
	{
		return rawImage.enabled;
	}

	/// <summary>
	/// Returns a row-major copy rotated for the orientation; Bow returns the input array itself.
	/// Starboard and Port outputs are hi wide and wid tall.
	/// </summary>
	private Color[] RotateTextureGrid(Color[] tex, int wid, int hi,
		OrientationTypes orientation)
	{
		if (orientation == OrientationTypes.Bow)
		{
			return tex;
		}

		var arr = new Color[wid * hi];

		// Rotate the array
		for (int y = 0; y < hi; y++)
		{
			for (int x = 0; x < wid; x++)
			{
				switch (orientation)
				{
					case OrientationTypes.Starboard:
						// Source (x, y) goes to column y, row wid − 1 − x: a 2×1 strip [a, b]
						// becomes a column with b in row 0 and a in row 1.
						arr[(wid - 1 - x) * hi + y] = tex[y * wid + x];
						break;

					case OrientationTypes.Stern:
						arr[(hi - 1 - y) * wid + (wid - 1 - x)] = tex[y * wid + x];
						break;

					case OrientationTypes.Port:
						// Source (x, y) goes to column hi − 1 − y, row x, the opposite quarter
						// turn to Starboard.
						arr[x * hi + (hi - 1 - y)] = tex[y * wid + x];
						break;
				}
			}
		}

		return arr;
	}
}
