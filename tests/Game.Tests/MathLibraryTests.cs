/*
 * Checks MathLibrary's random range with bounds in either order, and its hex color parsing.
 */
using UnityEngine;
using Xunit;

public class MathLibraryTests
{
	[Fact]
	public void RandomizeStaysWithinBoundsGivenInEitherOrder()
	{
		for (int i = 0; i < 200; i++) {
			int n = MathLibrary.Randomize(5, 2);
			Assert.InRange(n, 2, 5);
			Assert.InRange(MathLibrary.Randomize(0.5f, 0f), 0f, 0.5f);
			Assert.InRange(MathLibrary.Randomize(0.0, 0.3), 0.0, 0.3); // a mission's bonus share at Lv.3
		}
	}

	[Fact]
	public void HexToColorReadsRgbAndOptionalAlpha()
	{
		Color c = MathLibrary.HexToColor("#FF0080");
		Assert.Equal(1f, c.r, 3);
		Assert.Equal(0f, c.g, 3);
		// Hex 80 is 128, so blue is 128/255. A six-digit code gets alpha 1; the eight-digit one
		// takes its last pair, 00, as alpha.
		Assert.Equal(128f / 255f, c.b, 3);
		Assert.Equal(1f, c.a, 3);
		Assert.Equal(0f, MathLibrary.HexToColor("0x00000000").a, 3);
	}
}
