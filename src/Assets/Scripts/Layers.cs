/// <summary>
/// Values are layer indices, not masks: 1 &lt;&lt; (int)Terrain gives mask 4096.
/// </summary>
public enum Layers
{
    Default = 0, // 1 << 0, // 1
    TransparentFX = 1, // 1 << 1, // 2
    IgnoreRaycast = 2, // 1 << 2, // 4
    _Reserved3 = 3, // 1 << 3, // 8
	Water = 4, // 1 << 4, // 16
    UI = 5, // 1 << 5, // 32
	_Reserved6 = 6,
	_Reserved7 = 7, // 1 << 7, // 128
	Spline = 8,
	CollideWithPlayer = 9,
	Skeleton = 10,
	Player = 11,
	Terrain = 12, // 1 << 12, // 4096
	Shootable = 13, // 1 << 13, // 8192
    UI3D = 14,
    //Pickups does not exist in unity.  This is just hard-coded here for easy access
    Pickups = 15
}
