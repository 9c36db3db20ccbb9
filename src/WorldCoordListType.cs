using System;
using System.Collections.Generic;
using UnityEngine;
using Databox;
using Newtonsoft.Json;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "WorldCoord List Type")]
[System.Serializable]
public class WorldCoordListType : DataboxType
{
    [SerializeField]
    List<WorldCoords> coords;

    public new List<WorldCoords> Value
    {
        get { return coords; }
        set
        {
            if (coords == value)
                return;

            coords = value;
        }
    }
    [SerializeField]
    public List<WorldCoords> InitValue;

    public WorldCoordListType()
    {
        coords = new List<WorldCoords>();
        InitValue = new List<WorldCoords>();
        Value = coords;
    }
    public WorldCoordListType(List<WorldCoords> coords)
    {
        this.coords = coords;
        InitValue = new List<WorldCoords>(coords);
    }
    public override void DrawEditor()
    {
        if (coords.Count > 0)
        {
            for (int n = 0; n < coords.Count; n++)
            {
                float shardX = coords[n].currentShard.x;
                float shardY = coords[n].currentShard.y;
                float tileX = coords[n].currentTile.x;
                float tileY = coords[n].currentTile.y;
                float coordX = coords[n].currentCoordinate.x;
                float coordY = coords[n].currentCoordinate.y;
                using (new GUILayout.HorizontalScope())
                {
                    GUILayout.Label("shard x:");
                    shardX = GUIFloatField.FloatField(shardX);
                    GUILayout.Label("shard y:");
                    shardY = GUIFloatField.FloatField(shardY);
                    GUILayout.Label("tile x:");
                    tileX = GUIFloatField.FloatField(tileX);
                    GUILayout.Label("tile y:");
                    tileY = GUIFloatField.FloatField(tileY);
                    GUILayout.Label("coordinate x:");
                    coordX = GUIFloatField.FloatField(coordX);
                    GUILayout.Label("coordinate y:");
                    coordY = GUIFloatField.FloatField(coordY);
                }
                coords[n] = new WorldCoords(new Vector2(shardX, shardY), new Vector2(tileX, tileY), new Vector2(coordX, coordY));
                if (GUILayout.Button("-", GUILayout.Width(20)))
                {
                    coords.RemoveAt(n);
                }
            }
        }
    }
    public override void DrawInitValueEditor()
    {
        if (InitValue.Count > 0)
        {
            for (int n = 0; n < InitValue.Count; n++)
            {
                float shardX = InitValue[n].currentShard.x;
                float shardY = InitValue[n].currentShard.y;
                float tileX = InitValue[n].currentTile.x;
                float tileY = InitValue[n].currentTile.y;
                float coordX = InitValue[n].currentCoordinate.x;
                float coordY = InitValue[n].currentCoordinate.y;
                using (new GUILayout.HorizontalScope())
                {
                    GUILayout.Label("shard x:");
                    shardX = GUIFloatField.FloatField(shardX);
                    GUILayout.Label("shard y:");
                    shardY = GUIFloatField.FloatField(shardY);
                    GUILayout.Label("tile x:");
                    tileX = GUIFloatField.FloatField(tileX);
                    GUILayout.Label("tile y:");
                    tileY = GUIFloatField.FloatField(tileY);
                    GUILayout.Label("coordinate x:");
                    coordX = GUIFloatField.FloatField(coordX);
                    GUILayout.Label("coordinate y:");
                    coordY = GUIFloatField.FloatField(coordY);
                }
                InitValue[n] = new WorldCoords(new Vector2(shardX, shardY), new Vector2(tileX, tileY), new Vector2(coordX, coordY));
                if (GUILayout.Button("-", GUILayout.Width(20)))
                {
                    InitValue.RemoveAt(n);
                }
            }
        }
    }
    public override void Reset()
    {
        coords = new List<WorldCoords>(InitValue);
    }
    public override void Convert(string _value)
    {
        List<List<float>> worldCoords = JsonConvert.DeserializeObject<List<List<float>>>(_value, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Auto });

        for (int n = 0; n < worldCoords.Count; n++)
        {
            coords.Add(new WorldCoords(worldCoords[n]));
            InitValue.Add(new WorldCoords(worldCoords[n]));
        }
    }
}
