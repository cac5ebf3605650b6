/*
 * Enumerates the four boolean operations, intersection through xor, that a clip can request.
 */
namespace ClipperLibFerr
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using Path = List<Point64>;
	using Paths = List<List<Point64>>;

	using cInt = System.Int64;


	public enum ClipType
	{
		ctIntersection,
		ctUnion,
		ctDifference,
		ctXor
	};
}
