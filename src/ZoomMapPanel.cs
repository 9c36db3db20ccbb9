/*
 * Shows a 3×3 block of world map shard sprites around a center shard; each child image is named
 * after its offset from the center.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZoomMapPanel : MonoBehaviour
{
    [SerializeField]
    private Transform mapPieceGroup;
    private Dictionary<Vector2Int, Image> mapShardImage;

    void Awake()
    {
        mapShardImage = new Dictionary<Vector2Int, Image>();
        // Missing pieces are skipped, so their offsets have no entry in the dictionary.
        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                Transform imgTrans = mapPieceGroup.Find($"Piece({i},{j})");
                if (imgTrans != null)
                {
                    Image img = imgTrans.GetComponent<Image>();
                    mapShardImage.Add(new Vector2Int(i, j), img);
                }
            }
        }
    }

    public void UpdateZoomMapShardImages(Vector2Int shard)
    {
        Vector2Int explShard = new Vector2Int();
        string imagePath = "";
        // For example, center shard (4,2) puts shard (3,1) at offset (-1,-1) through shard (5,3)
        // at offset (1,1); every Piece(i,j) child must exist, or the dictionary lookup throws.
        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                explShard.x = shard.x + i;
                explShard.y = shard.y + j;
                imagePath = "WorldMapShard/Sagson/WM_Shard_(" + explShard.x + "," + explShard.y + ")";
                // Resources.Load returns null for a missing sprite, which leaves that piece's
                // image without a sprite.
                mapShardImage[new Vector2Int(i, j)].sprite = Resources.Load<Sprite>(imagePath);
            }
        }
    }
}
