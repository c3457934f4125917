/*
 * Backs up and restores the player's profile through GameController's cloud prompt, against a
 * DynamoDB-style table reached at DDBHelper.endpoint. The first test reads the stored item back
 * with its own signed requests and checks that restore drops coins earned after the backup. The
 * second points the endpoint at a closed port and expects both operations to end in their error
 * messages, with coins unchanged.
 */
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Needs the backup table running (stubs/dynalite, started by .ci/run; see the README).
public class CloudBackupTests : GameTest
{
    [Fact]
    public void BackupStoresTheProfileInTheTableAndRestoreAppliesIt()
    {
        BootStart(3);
        GameController gc = GameController.Instance;
        gc.OnBackupUnlockablesPressed(); // signed in at boot: straight to the confirmation
        Assert.Equal(Localizer.String("gr_200"), gc.cloudPromptText.text);
        gc.OnCloudPromptAccept();
        Assert.True(MenuTestKit.RunUntil(() => gc.cloudMessageText.text == Localizer.String("gr_211")));

        string table = (string)Table("ListTables", "{}")["TableNames"][0];
        // The item's key is "AND:" plus the signed-in user's id; numbers come back as DynamoDB "N"
        // strings, and clothingList is not stored.
        JObject item = (JObject)Table("GetItem", new JObject { ["TableName"] = table, ["Key"] = new JObject { ["userId"] = new JObject { ["S"] = "AND:" + Social.localUser.id } } }.ToString())["Item"];
        Assert.Equal(GameController.numCoins.ToString(), (string)item["coins"]["N"]);
        Assert.Equal(GameController.numGems.ToString(), (string)item["gems"]["N"]);
        Assert.Null(item["clothingList"]);

        int coins = GameController.numCoins;
        // Seven coins are earned after the backup; the restore below must set the total back to
        // the backed-up value.
        GameController.GetCoins(7);
        gc.OnRestoreUnlockablesPressed();
        gc.OnCloudPromptAccept();
        Assert.True(MenuTestKit.RunUntil(() => gc.cloudMessageText.text == Localizer.String("gr_213")));
        Assert.Equal(coins, GameController.numCoins);
    }

    [Fact]
    public void WithoutTheTableBackupAndRestoreEndInTheirErrorMessages()
    {
        BootStart(3);
        GameController gc = GameController.Instance;
        string endpoint = DDBHelper.endpoint;
        DDBHelper.endpoint = "http://127.0.0.1:9/"; // nothing listens there
        try
        {
            gc.StoreSaveState();
            Assert.True(MenuTestKit.RunUntil(() => gc.cloudMessageText.text == Localizer.String("gr_212")));
            int coins = GameController.numCoins;
            gc.RestoreSaveState();
            Assert.True(MenuTestKit.RunUntil(() => gc.cloudMessageText.text == Localizer.String("gr_215")));
            Assert.Equal(coins, GameController.numCoins);
        }
        finally
        {
            // Put back in finally because the endpoint is static and later tests need the real
            // table.
            DDBHelper.endpoint = endpoint;
        }
    }

    static JObject Table(string operation, string body)
    {
        byte[] data = Encoding.UTF8.GetBytes(body);
        // Posts the body with DDBHelper's signed headers for the named DynamoDB JSON operation,
        // then runs frames until the request completes and fails on any error.
        WWW www = new WWW(DDBHelper.endpoint, data, DDBHelper.SignedHeaders("DynamoDB_20120810." + operation, data));
        Assert.True(MenuTestKit.RunUntil(() => www.isDone));
        Assert.Null(www.error);
        return JObject.Parse(www.text);
    }
}
