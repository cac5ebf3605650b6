/*
 * Public choice of how path ends are treated: closed as polygon or line, or open with butt, square
 * or round caps.
 */
namespace ClipperLibFerr
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using Path = List<Point64>;
	using Paths = List<List<Point64>>;

	using cInt = System.Int64;


	public enum EndType
	{
		etClosedPolygon,
		etClosedLine,
		etOpenButt,
		etOpenSquare,
		etOpenRound
	};
}
