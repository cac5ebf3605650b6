/*
 * Internal two-value direction flag, right-to-left or left-to-right, not exposed publicly.
 */
namespace ClipperLibFerr
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using Path = List<Point64>;
	using Paths = List<List<Point64>>;

	using cInt = System.Int64;

	internal enum Direction
	{
		dRightToLeft,
		dLeftToRight
	};
}
