/*
 * Drives the social-feature components of a booted game: a follow-for-prize flow, a rate prompt
 * counted by launches, a support mail link and a promo banner. Each test calls BootStart first,
 * then calls component methods directly or sends Unity messages, and checks console output
 * captured by Output.Of for "[OpenURL]" lines and PlayerPrefs keys for saved state.
 */
using UnityEngine;
using Xunit;

public class SocialTests : GameTest
{
    [Fact]
    public void FollowingForAPrizeOpensTheAddressAndGrantsOnReturningToTheApp()
    {
        BootStart();
        SocialPrize prize = SocialPrize.Instance();
        prize.urlInstagram = "https://social.example/follow";

        // Coming back to the app without having pressed the button grants nothing.
        string log = Output.Of(() => prize.SendMessage("OnApplicationFocus", true));
        Assert.DoesNotContain("Prize Unlocked", log);
        Assert.True(prize.instaWindow.activeSelf);

        log = Output.Of(() =>
        {
            // Both a focus return and an unpause follow the button press, yet the prize must
            // unlock only once.
            prize.OpenInstagramForPrize();
            prize.SendMessage("OnApplicationFocus", true);
            prize.SendMessage("OnApplicationPause", false);
        });
        Assert.Contains("[OpenURL] https://social.example/follow", log);
        // Regex.Matches counts every occurrence in the log, so Single demands exactly one unlock
        // message.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "Prize Unlocked"));
        Assert.False(prize.instaWindow.activeSelf);
    }

    [Fact]
    public void RateUsCountsLaunchesAndYesIsRemembered()
    {
        BootStart();
        // The counter lives in PlayerPrefs, so it carries over from one BootStart to the next.
        Assert.Equal(1, PlayerPrefs.GetInt("gameLaunchesRateUs"));
        BootStart();
        RateUsPrompt rate = Object.FindObjectOfType<RateUsPrompt>();
        Assert.Equal(2, PlayerPrefs.GetInt("gameLaunchesRateUs"));
        Assert.False(rate.prompt.activeSelf);
        // The third launch shows the prompt; No hides it and remembers nothing.
        BootStart();
        rate = Object.FindObjectOfType<RateUsPrompt>();
        Assert.True(rate.prompt.activeSelf);
        rate.PressedNo();
        Assert.False(rate.prompt.activeSelf);
        Assert.False(PlayerPrefs.HasKey("DidRateUs"));
        // Yes both saves DidRateUs as 1 and opens an address.
        string log = Output.Of(() => rate.PressedYes());
        Assert.Equal(1, PlayerPrefs.GetInt("DidRateUs"));
        Assert.Contains("[OpenURL]", log);
    }

    [Fact]
    public void SupportMailAndPromoLinkOpenOnlyWhatTheyHave()
    {
        BootStart();
        Emailer mailer = Emailer.Instance();
        mailer.body = "Hi there";
        string log = Output.Of(() => mailer.SendEmail());
        // The space in the body is sent as %20, and the empty subject still appears as a
        // parameter.
        Assert.Contains("[OpenURL] mailto:support@game-studio.example?subject=&body=Hi%20there", log);

        // A promo banner pressed before its link arrived opens nothing and is not marked as pressed.
        var promo = new GameObject("promo").AddComponent<PromoButton>();
        promo.widget = new GameObject();
        log = Output.Of(() => promo.OnClick());
        Assert.DoesNotContain("[OpenURL]", log);
        Assert.False(PlayerPrefs.HasKey("promoPressed"));

        // The first session shows no banner at all.
        promo.Present();
        EngineHost.RunFrames(1);
        // After one frame the banner object is destroyed; Unity's overloaded == reports destroyed
        // objects as equal to null.
        Assert.True(promo == null);
        Assert.Equal(1, PlayerPrefs.GetInt("numSessions"));
    }
}
