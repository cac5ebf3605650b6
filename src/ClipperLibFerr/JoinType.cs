/*
 * Public choice among square, round and miter styles for joining consecutive path segments.
 */
namespace ClipperLibFerr
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using Path = List<Point64>;
	using Paths = List<List<Point64>>;

	using cInt = System.Int64;


	public enum JoinType
	{
		jtSquare,
		jtRound,
		jtMiter
	};
}
