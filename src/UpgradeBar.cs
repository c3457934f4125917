/*
 * Runs the shop panel for four upgrades (speed, armor, ammo and coin multiplier), each stored as a
 * level from 0 to 5 in GameController and bought with gems. UpdateUI redraws stars, cost labels,
 * buy buttons and affordability markers from GameController's static values; it runs on every
 * enable and after every purchase. Each Upgrade*Pressed method checks the cap, then the gem
 * balance, charges the price, raises the level and calls UpgradeSuccess, which saves, redraws and
 * plays a sound. The Open*Panel methods only show the matching detail panel.
 */
using UnityEngine;

using TMPro;

public partial class UpgradeBar : MonoBehaviour {
    // Scene data: one price a step up to the cap of 5 (the scene's figures are not in the repository; the first is
    // within the starting gems, as the menu tutorial sends a new player here), and five stars a row.
    public int[] price = { 50, 100, 200, 400, 800 };
    /// <summary>
    /// UpdateUI reads entries 0 through 4 of every star array, so each one needs at least five
    /// images.
    /// </summary>
    public UnityEngine.UI.Image[] speedStars1 = SceneObjects.Blank<UnityEngine.UI.Image>("speedStar1_", 5);
    public UnityEngine.UI.Image[] speedStars2 = SceneObjects.Blank<UnityEngine.UI.Image>("speedStar2_", 5);
    public UnityEngine.UI.Image[] armorStars1 = SceneObjects.Blank<UnityEngine.UI.Image>("armorStar1_", 5);
    public UnityEngine.UI.Image[] armorStars2 = SceneObjects.Blank<UnityEngine.UI.Image>("armorStar2_", 5);
    public UnityEngine.UI.Image[] ammoStars1 = SceneObjects.Blank<UnityEngine.UI.Image>("ammoStar1_", 5);
    public UnityEngine.UI.Image[] ammoStars2 = SceneObjects.Blank<UnityEngine.UI.Image>("ammoStar2_", 5);
    public UnityEngine.UI.Image[] coinsStars1 = SceneObjects.Blank<UnityEngine.UI.Image>("coinsStar1_", 5);
    public UnityEngine.UI.Image[] coinsStars2 = SceneObjects.Blank<UnityEngine.UI.Image>("coinsStar2_", 5);
    public TextMeshProUGUI speedCost;
    public TextMeshProUGUI armorCost;
    public TextMeshProUGUI ammoCost;
    public TextMeshProUGUI coinsCost;
    public GameObject speedButton;
    public GameObject armorButton;
    public GameObject ammoButton;
    public GameObject coinsButton;
    public GameObject speedEnabled;
    public GameObject armorEnabled;
    public GameObject ammoEnabled;
    public GameObject coinMultEnabled;
    public TextMeshProUGUI gemsText;
    public GameObject speedPanel;
    public GameObject armorPanel;
    public GameObject ammoPanel;
    public GameObject coinsPanel;

    private void OnEnable() {
        UpdateUI();
    }

    public void UpdateUI() {

        // Star i lights once the level reaches i+1: level 3 lights stars 0, 1 and 2 and leaves 3
        // and 4 dark. Both rows for an upgrade always match.
        for(int i = 0; i < 5; i++) {
            speedStars1[i].enabled = (GameController.speedLevel >= (i+1));
            speedStars2[i].enabled = (GameController.speedLevel >= (i + 1));
            armorStars1[i].enabled = (GameController.armorLevel >= (i + 1));
            armorStars2[i].enabled = (GameController.armorLevel >= (i + 1));
            ammoStars1[i].enabled = (GameController.ammoLevel >= (i + 1));
            ammoStars2[i].enabled = (GameController.ammoLevel >= (i + 1));
            coinsStars1[i].enabled = (GameController.coinMultLevel >= (i + 1));
            coinsStars2[i].enabled = (GameController.coinMultLevel >= (i + 1));
        }

        // This cap check must come before the price lookup, because price has five entries and a
        // level of 5 would index past the end.
        if(GameController.speedLevel >= 5) {
            speedCost.text = string.Empty;
            speedButton.SetActive(false);
        } else {
            // The next step's price is indexed by the current level: with the default array, level
            // 2 shows 200.
            speedCost.text = price[GameController.speedLevel].ToString();
            speedButton.SetActive(true);
        }

        if(GameController.armorLevel >= 5) {
            armorCost.text = string.Empty;
            armorButton.SetActive(false);
        } else {
            armorCost.text = price[GameController.armorLevel].ToString();
            armorButton.SetActive(true);
        }

        if(GameController.ammoLevel >= 5) {
            ammoCost.text = string.Empty;
            ammoButton.SetActive(false);
        } else {
            ammoCost.text = price[GameController.ammoLevel].ToString();
            ammoButton.SetActive(true);
        }

        if(GameController.coinMultLevel >= 5) {
            coinsCost.text = string.Empty;
            coinsButton.SetActive(false);
        } else {
            coinsCost.text = price[GameController.coinMultLevel].ToString();
            coinsButton.SetActive(true);
        }

        // The && stops the price lookup when the level is already 5; the marker shows only when
        // the next step is affordable.
        if(GameController.speedLevel < 5 && GameController.numGems >= price[GameController.speedLevel]) {
            speedEnabled.SetActive(true);
        } else {
            speedEnabled.SetActive(false);
        }

        if(GameController.armorLevel < 5 && GameController.numGems >= price[GameController.armorLevel]) {
            armorEnabled.SetActive(true);
        } else {
            armorEnabled.SetActive(false);
        }

        if(GameController.ammoLevel < 5 && GameController.numGems >= price[GameController.ammoLevel]) {
            ammoEnabled.SetActive(true);
        } else {
            ammoEnabled.SetActive(false);
        }

        if(GameController.coinMultLevel < 5 && GameController.numGems >= price[GameController.coinMultLevel]) {
            coinMultEnabled.SetActive(true);
        } else {
            coinMultEnabled.SetActive(false);
        }

        // Redrawn last, so the gem count matches the markers above.
        gemsText.text = GameController.numGems.ToString();
    }

    public void UpgradeSpeedPressed() {
        // At the cap the press returns with no error sound.
        if(GameController.speedLevel >= 5) {
            return;
        }
        if(GameController.numGems >= price[GameController.speedLevel]) {
            // The price is read at the current level before UpgradeSpeed raises it; reversing the
            // two calls would charge the next step's price. With the default array at level 1 and
            // 150 gems, GetGems receives -100.
            GameController.GetGems(price[GameController.speedLevel] * -1);
            GameController.UpgradeSpeed();
            UpgradeSuccess();
        } else {
            // Too few gems changes no state and only plays the error sound.
            SoundManager.PlaySound2D(GameSound.Menu_Error);
        }
    }
    public void UpgradeArmorPressed() {
        if(GameController.armorLevel >= 5) {
            return;
        }

        if(GameController.numGems >= price[GameController.armorLevel]) {
            // Same order as speed: price at the current level, charge, then upgrade.
            GameController.GetGems(price[GameController.armorLevel] * -1);
            GameController.UpgradeArmor();
            UpgradeSuccess();
        } else {
            SoundManager.PlaySound2D(GameSound.Menu_Error);
        }
    }
    public void UpgradeAmmoPressed() {
        if(GameController.ammoLevel >= 5) {
            return;
        }

        if(GameController.numGems >= price[GameController.ammoLevel]) {
            // Same order as speed: price at the current level, charge, then upgrade.
            GameController.GetGems(price[GameController.ammoLevel] * -1);
            GameController.UpgradeAmmo();
            UpgradeSuccess();
        } else {
            SoundManager.PlaySound2D(GameSound.Menu_Error);
        }
    }
    public void UpgradeCoinPressed() {
        if(GameController.coinMultLevel >= 5) {
            return;
        }

        if(GameController.numGems >= price[GameController.coinMultLevel]) {
            // Same order as speed: price at the current level, charge, then upgrade.
            GameController.GetGems(price[GameController.coinMultLevel] * -1);
            GameController.UpgradeCoinMult();
            UpgradeSuccess();
        } else {
            SoundManager.PlaySound2D(GameSound.Menu_Error);
        }
    }

    /// <summary>
    /// Saves first, then rebuilds every label from the raised level and the reduced gem count.
    /// </summary>
    void UpgradeSuccess() {
        GameController.Save();
        UpdateUI();
        SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing);
    }

    public void OpenSpeedPanel() {
        // Levels run only from 0 to 5, so this opens the panel at every level, including the cap.
        if(GameController.speedLevel < 6)
            speedPanel.SetActive(true);
    }

    public void OpenArmorPanel() {
        if(GameController.armorLevel < 6)
            armorPanel.SetActive(true);
    }

    public void OpenAmmoPanel() {
        if(GameController.ammoLevel < 6)
            ammoPanel.SetActive(true);
    }

    public void OpenCoinsPanel() {
        if(GameController.coinMultLevel < 6)
            coinsPanel.SetActive(true);
    }
}
