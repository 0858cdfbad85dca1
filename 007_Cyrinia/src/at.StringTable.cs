using System.Collections.Generic;

/// <summary>
/// String table the obfuscator took out of Cyrinia.Settings (its runtime, at.cs and the inflater in
/// Resources/, stays out of the build). Each id holds the string its call must have meant.
/// </summary>
internal static class at
{
	private static readonly Dictionary<int, string> strings = new Dictionary<int, string>
	{
		// SInsetP: the setting names its properties look up
		[1326] = "EWCoeff",
		[1334] = "Speed",
		[1340] = "EWCoeffMin",
		[1473] = "EWCoeffMax",
		[1482] = "SpeedMin",
		[1501] = "SpeedMax",
		[1508] = "ExtrusionMultiplierP",
		[1523] = "ExtrusionMultiplierPMin",
		[1419] = "ExtrusionMultiplierPMax",
		// Hasher: each MD5 byte as two lower-case hex digits
		[11429] = "x2",
	};

	public static string ayk(int id)
	{
		if (strings.TryGetValue(id, out var value))
		{
			return value;
		}
		throw new KeyNotFoundException($"String {id} of the Cyrinia.Settings string table is lost");
	}
}
