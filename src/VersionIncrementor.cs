/*
 * Holds a three-part version number, adds increments to each part, and formats and parses it as
 * "major.minor.build".
 */
using System;

[Serializable]
public struct VersionIncrementor
{
	public int major;

	public int minor;

	public int build;

	public void IncrementVersion(int majorIncr, int minorIncr, int buildIncr)
	{
		major += majorIncr;
		minor += minorIncr;
		build += buildIncr;
	}

	public override string ToString()
	{
		return $"{major}.{minor}.{build}";
	}

	public static VersionIncrementor Parse(string str)
	{
		VersionIncrementor result = default(VersionIncrementor);
		// A null string, a missing part or a non-number ends parsing but keeps the parts already
		// read, so "2.x.5" gives 2.0.0; parts after the third are ignored.
		try
		{
			string[] parts = str.Split('.');
			result.major = int.Parse(parts[0]);
			result.minor = int.Parse(parts[1]);
			result.build = int.Parse(parts[2]);
			return result;
		}
		catch
		{
			return result;
		}
	}
}
