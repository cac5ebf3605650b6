/*
 * Internal left-or-right side marker, not exposed outside the assembly.
 */
namespace ClipperLibFerr
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using Path = List<Point64>;
	using Paths = List<List<Point64>>;

	using cInt = System.Int64;

	internal enum EdgeSide
	{
		esLeft,
		esRight
	};
}
