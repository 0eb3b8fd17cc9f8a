/// <summary>
/// Number helpers. AIBrain reaches the nested helpers with "using static Utils;".
/// </summary>
public static partial class Utils
{
	/// <summary>
	/// Maps v from [inMin, inMax] onto [outMin, outMax] linearly; values outside the input range
	/// map outside the output range.
	/// </summary>
	public static float Normalize(float v, float inMin, float inMax, float outMin, float outMax)
	{
		return outMin + (v - inMin) * (outMax - outMin) / (inMax - inMin);
	}
}
