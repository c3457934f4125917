using UnityEngine;
using Xunit;

public class CloudBackupTests : GameTest
{
    [Fact]
    public void BackupAsksToSignInAndFailsSignInThenStoreAndRestoreEndInTheirErrorMessages()
    {
        BootStart(3);
        GameController gc = GameController.Instance;
        gc.OnBackupUnlockablesPressed();
        Assert.True(gc.cloudPrompt.activeSelf);
        Assert.Equal("Sign in to Google Play to back up your progress. Sign in now?", gc.cloudPromptText.text);
        gc.OnCloudPromptAccept();
        Assert.False(gc.cloudPrompt.activeSelf);
        Assert.True(gc.cloudMessage.activeSelf);
        Assert.Equal(Localizer.String("gr_199"), gc.cloudMessageText.text);

        gc.StoreSaveState(); // the cloud table cannot be reached
        Assert.True(MenuTestKit.RunUntil(() => gc.cloudMessageText.text == Localizer.String("gr_212")));
        int coins = GameController.numCoins;
        gc.RestoreSaveState();
        Assert.True(MenuTestKit.RunUntil(() => gc.cloudMessageText.text == Localizer.String("gr_215")));
        Assert.Equal(coins, GameController.numCoins);
    }
}
