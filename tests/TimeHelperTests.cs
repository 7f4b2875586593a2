using Xunit;

/// <summary>
/// The race clocks' time formats.
/// </summary>
public class TimeHelperTests
{
	[Fact]
	public void TimesAreFormattedInEveryLayout()
	{
		Assert.Equal("00:00", TimeHelperS.MMSS(0));
		Assert.Equal("02:05", TimeHelperS.MMSS(125.7f));
		Assert.Equal("00:000", TimeHelperS.SSmmm(0));
		// The formats below keep the seconds within the minute only.
		Assert.Equal("05:250", TimeHelperS.SSmmm(65.25f));
		Assert.Equal("00:00", TimeHelperS.SSmm(0));
		Assert.Equal("09:12", TimeHelperS.SSmm(9.125f));
		Assert.Equal("00.000", TimeHelperS.SSmmmDot(0));
		Assert.Equal("09.125", TimeHelperS.SSmmmDot(9.125f));
		Assert.Equal("0.000", TimeHelperS.SmmmDot(0));
		Assert.Equal("9.125", TimeHelperS.SmmmDot(9.125f));
		Assert.Equal("12.500", TimeHelperS.SmmmDot(12.5f));
	}
}
