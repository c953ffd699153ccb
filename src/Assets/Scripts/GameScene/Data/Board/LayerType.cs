namespace GameScene.Data.Board
{
	/// <summary>
	/// The layers of a tile's LayerCubeData, as TileLayer numbers them: Layer1 the cube (Mid), Layer2 the one under it (Bottom).
	/// </summary>
	public enum LayerType
	{
		Layer1 = (int)TileLayer.Mid,
		Layer2 = (int)TileLayer.Bottom,
	}
}

/// <summary>
/// The layers of a tile's LayerCubeData, as TileLayer numbers them: HIGH the cover over the cube (Top), MID the cube.
/// </summary>
public enum ETile_GL
{
	HIGH = (int)TileLayer.Top,
	MID = (int)TileLayer.Mid,
}
