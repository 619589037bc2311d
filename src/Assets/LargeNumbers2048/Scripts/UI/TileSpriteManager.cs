/*
 * Looks up inspector-assigned sprites by tile value, with one getter per tile kind: plain, crown,
 * frozen, painter and unicorn. Each getter is a plain switch or a threshold test on the value, and
 * a null result means that value has no sprite of that kind.
 */
using UnityEngine;

public class TileSpriteManager : Singleton<TileSpriteManager> {
	public Sprite tile_0;
	public Sprite tile_2;
	public Sprite tile_4;
	public Sprite tile_8;
	public Sprite tile_16;
	public Sprite tile_32;
	public Sprite tile_64;
	public Sprite tile_128;
	public Sprite tile_256;
	public Sprite tile_512;
	public Sprite tile_1024;
	public Sprite tile_2048;
	public Sprite tile_4096;
	public Sprite tile_8192;
	public Sprite tile_16384;
	public Sprite tile_32768;
	public Sprite tile_65536;
	[Header ("Special Tile")]
	public Sprite tile_wonderful;
	public Sprite tile_maximum;
	[Space ()]
	[Header ("Crown")]
	public Sprite crown_1024;
	public Sprite crown_2048;
	public Sprite crown_4096;
	public Sprite crown_8192;
	public Sprite crown_16384;
	public Sprite crown_32768;
	public Sprite crown_65536;
	public Sprite crown_maximum;

	[Space ()]
	[Header ("Frozen")]
	public Sprite frozen_1;
	public Sprite frozen_2;
	public Sprite frozen_3;
	public Sprite frozen_4;
	[Space ()]
	[Header ("Painter")]
	public Sprite painter_64;
	public Sprite painter_128;
	public Sprite painter_256;
	[Space ()]
	[Header ("Unicorn")]
	public Sprite unicorn_1;
	public Sprite unicorn_2;
	[Space ()]
	[Header ("Heart")]
	public Sprite heart;
	/// <summary>
	/// Negative values give null; 0 and the powers of two up to 65536 have their own sprites; any
	/// other value, such as 3 or 131072, falls back to tile_maximum.
	/// </summary>
	public Sprite GetTileSpriteByValue (int value) {
		if (value < 0)
			return null;

		switch (value) {
			case 0:
				return tile_0;
			case 2:
				return tile_2;
			case 4:
				return tile_4;
			case 8:
				return tile_8;
			case 16:
				return tile_16;
			case 32:
				return tile_32;
			case 64:
				return tile_64;
			case 128:
				return tile_128;
			case 256:
				return tile_256;
			case 512:
				return tile_512;
			case 1024:
				return tile_1024;
			case 2048:
				return tile_2048;
			case 4096:
				return tile_4096;
			case 8192:
				return tile_8192;
			case 16384:
				return tile_16384;
			case 32768:
				return tile_32768;
			case 65536:
				return tile_65536;
			default:
				return tile_maximum;

		}

	}
	/// <summary>
	/// Only powers of two from 1024 to 65536 match exactly; anything above 65536 gets
	/// crown_maximum, and anything else, e.g. 512 or 3000, gives null.
	/// </summary>
	public Sprite GetCrownSpriteByValue (int value) {
		switch (value) {
			case 1024:
				return crown_1024;
			case 2048:
				return crown_2048;
			case 4096:
				return crown_4096;
			case 8192:
				return crown_8192;
			case 16384:
				return crown_16384;
			case 32768:
				return crown_32768;
			case 65536:
				return crown_65536;
			default:
				if (value > 65536)
					return crown_maximum;
				else
					return null;
		}
	}

	/// <summary>
	/// Ranges are up to 8, 9 to 32, 33 to 512 and above, so 64 gets frozen_3.
	/// </summary>
	public Sprite GetFrozenSpriteByValue (int value) {
		if (value <= 8)
			return frozen_1;
		else if (value <= 32)
			return frozen_2;
		else if (value <= 512)
			return frozen_3;
		else
			return frozen_4;
	}

	/// <summary>
	/// Exact matches only, so 96 or 512 gives null.
	/// </summary>
	public Sprite GetPainterSpriteByValue (int value) {
		if (value == 64)
			return painter_64;
		else if (value == 128)
			return painter_128;
		else if (value == 256)
			return painter_256;
		else
			return null;
	}

	/// <summary>
	/// 512 gives unicorn_1, while 1024 and higher give unicorn_2.
	/// </summary>
	public Sprite GetUnicornSpriteByValue (int value) {
		if (value < 1024) {
			return unicorn_1;
		} else {
			return unicorn_2;
		}
	}

}
