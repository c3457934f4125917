/*
 * Boots the start scene and checks the player name: the saved first-run name matches the signed-in
 * user and Photon, bot names avoid the Player prefix, and entered names are filtered, stripped or
 * replaced.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayerNameTests : GameTest
{
    [Fact]
    public void FirstRunTakesTheSignedInNameAndEnteredNamesAreFilteredOrReplaced()
    {
        BootStart(3);
        string first = PlayerPrefs.GetString("playerName");
        Assert.Equal(Social.localUser.userName, first); // the generated name, replaced once by the account's
        Assert.Equal(first, PhotonNetwork.playerName);
        Assert.DoesNotMatch(new Regex("^Player "), GameController.RandomName(true)); // bots take the name generator's

        PlayerNameSetter setter = Object.FindObjectOfType<PlayerNameSetter>();
        setter.OnValueEntered("Shit Happens");
        // The filtered word becomes asterisks of the same length, in both the saved name and the
        // input field.
        Assert.Equal("**** Happens", PlayerPrefs.GetString("playerName"));
        Assert.Equal("**** Happens", setter.inputField.text);
        setter.OnValueEntered("<color=red>Bob</color>");
        // Here only the word color and the slash are dropped; the angle brackets and the rest
        // stay.
        Assert.Equal("<=red>Bob<>", PhotonNetwork.playerName);
        setter.OnValueEntered("   ");
        // A blank entry gives a fresh name of the form Player plus three digits.
        Assert.Matches(new Regex("^Player [0-9]{3}$"), PlayerPrefs.GetString("playerName"));
    }
}
