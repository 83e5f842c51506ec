/// <summary>
/// Bubble IDs. BLUE (1) to GREEN (6) are the plain colours; the others are the specials that BubblePrefabManager
/// gives their own look. 61 (direction) and 63 (pencil) are looks only, never board bubbles.
/// </summary>
public enum BUBBLE_TYPE
{
	BLUE = 1,
	GREEN = 6,
	TRANS = 49,
	ANIMAL = 50,
	ROCK = 51,
	ICE = 52,
	BREAK = 53,
	HA = 54,
	TRANSPARENT = 60,
	FIRE_BOMB = 62,
	LIGHT_BOMB = 64
}
