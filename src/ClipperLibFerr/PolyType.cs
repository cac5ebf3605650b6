/*
 * Tags each input path as subject or clip for a boolean operation.
 */
namespace ClipperLibFerr
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using Path = List<Point64>;
	using Paths = List<List<Point64>>;

	using cInt = System.Int64;


	public enum PolyType
	{
		ptSubject,
		ptClip
	};
}
