/*
 * Databox field type, registered as "WorldCoord", that holds a nullable WorldCoords as both a
 * current value and an initial value. The two Draw methods lay out six labelled float fields in
 * one horizontal row for shard, tile and coordinate x and y, then rebuild the struct from the
 * edited floats. Convert fills both values from a comma-separated string; Reset clears only the
 * current value.
 */
using System;
using Databox;
using UnityEngine;

[Serializable]
[DataboxType(Name = "WorldCoord")]
public class WorldCoordType : DataboxType
{
    /// <summary>
    /// Backing field for Value; the Draw methods test it for null first, since reading
    /// Nullable.Value on an empty value throws.
    /// </summary>
    [SerializeField]
    private WorldCoords? coord;
    public WorldCoords? Value
    {
        get { return coord; }
        set { coord = value; }
    }

    [SerializeField]
    public WorldCoords? InitValue;


    public WorldCoordType()
    {
        coord = new WorldCoords();
        InitValue = new WorldCoords();
        Value = coord;
    }

    /// <summary>
    /// Leaves InitValue null, so DrawInitValueEditor draws nothing until InitValue is set, for
    /// example by Convert.
    /// </summary>
    public WorldCoordType( WorldCoords coord )
    {
        this.coord = coord;
    }


    public override void DrawEditor()
    {
        if ( coord != null )
        {

            float shardx = coord.Value.currentShard.x;
            float shardy = coord.Value.currentShard.y;
            float tilex = coord.Value.currentTile.x;
            float tiley = coord.Value.currentTile.y;
            float corx = coord.Value.currentCoordinate.x;
            float cory = coord.Value.currentCoordinate.y;

            using ( var horizontal = new GUILayout.HorizontalScope() )
            {
                GUILayout.Label( "shard x:" );
                shardx = GUIFloatField.FloatField( shardx );
                GUILayout.Label( "shard y:" );
                shardy = GUIFloatField.FloatField( shardy );

                GUILayout.Label( "tile x:" );
                tilex = GUIFloatField.FloatField( tilex );
                GUILayout.Label( "tile y:" );
                tiley = GUIFloatField.FloatField( tiley );

                GUILayout.Label( "coordinate x:" );
                corx = GUIFloatField.FloatField( corx );
                GUILayout.Label( "coordinate y:" );
                cory = GUIFloatField.FloatField( cory );
            }

            // Rebuilt on every draw, whether or not a field changed, from three Vector2s: shard,
            // tile and coordinate.
            Value = new WorldCoords( new Vector2( shardx, shardy ), new Vector2( tilex, tiley ), new Vector2( corx, cory ) );
        }
    }

    public override void DrawInitValueEditor()
    {
        if ( InitValue != null )
        {

            float shardx = InitValue.Value.currentShard.x;
            float shardy = InitValue.Value.currentShard.y;
            float tilex = InitValue.Value.currentTile.x;
            float tiley = InitValue.Value.currentTile.y;
            float corx = InitValue.Value.currentCoordinate.x;
            float cory = InitValue.Value.currentCoordinate.y;

            using ( var horizontal = new GUILayout.HorizontalScope() )
            {
                GUILayout.Label( "shard x:" );
                shardx = GUIFloatField.FloatField( shardx );
                GUILayout.Label( "shard y:" );
                shardy = GUIFloatField.FloatField( shardy );

                GUILayout.Label( "tile x:" );
                tilex = GUIFloatField.FloatField( tilex );
                GUILayout.Label( "tile y:" );
                tiley = GUIFloatField.FloatField( tiley );

                GUILayout.Label( "coordinate x:" );
                corx = GUIFloatField.FloatField( corx );
                GUILayout.Label( "coordinate y:" );
                cory = GUIFloatField.FloatField( cory );
            }

            InitValue = new WorldCoords( new Vector2( shardx, shardy ), new Vector2( tilex, tiley ), new Vector2( corx, cory ) );
        }
    }


    /// <summary>
    /// InitValue is left as it was.
    /// </summary>
    public override void Reset()
    {
        Value = new WorldCoords();
    }

    public override void Convert( String _value )
    {
        // For "1,2,3" strs is ["1","2","3"] and values is [1f,2f,3f]. float.Parse uses the current
        // culture and throws FormatException on any part that is not a number, including the
        // single empty part that an empty string yields.
        string[] strs = _value.Split( Char.Parse( "," ) );
        var values = new float[ strs.Length ];
        for ( int i = 0; i < strs.Length; i++ )
        {
            values[ i ] = float.Parse( strs[ i ] );
        }

        // Value and InitValue are built separately from the same array, so editing one later
        // leaves the other unchanged.
        Value = new WorldCoords( values );
        InitValue = new WorldCoords( values );
    }
}
