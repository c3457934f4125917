/*
 * Checks that Localizer.String puts its arguments into the looked-up text and returns an unknown
 * id as it is.
 */
using Xunit;

public class LocalizerTests : GameTest
{
    [Fact]
    public void ArgumentsAreFormattedIntoTheTextAndUnknownIdsComeBackAsThemselves()
    {
        Assert.Equal("Get 3 kills", Localizer.String("gr_227p", false, "3"));
        Assert.Equal("SIGN IN TO Google Play TO RESTORE YOUR PROGRESS.", Localizer.String("gr_195", true, "Google Play"));
        Assert.Equal("gr_99999", Localizer.String("gr_99999"));
    }
}
