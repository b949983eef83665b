/// <summary>
/// Smoothstep ease: t*t*(3-2t) maps 0, 0.5 and 1 to 0, 0.5 and 1.
/// </summary>
public static class Interpolation {
	public static float easeBoth(float t) {
		return t*t*(3-2*t);
	}
}
