/*
 * Shows and sells upgrade levels for engine, brakes and tires. On enable it takes the upgrade data
 * from DataContainer and refreshes all three rows. Each purchase deducts cash, raises one level
 * and refreshes every row again, since less cash can make the other upgrades unaffordable.
 */
using Assets.Source.DataControl.GameData;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeMaster : MonoBehaviour
{
    /// <summary>
    /// Prices are indexed by level: prices[level + 1] is the cost of the next level, and the array
    /// length bounds the highest level.
    /// </summary>
    public int[] prices;
    DataContainer.UpgradesData ud;


    [Header("Buttons")]
    public Button engineBtn;
    public Text enginePriceText;
    public Text engineLevelText;
    public Button brakesBtn;
    public Text brakesPriceText;
    public Text brakesLevelText;
    public Button tiresBtn;
    public Text tiresPriceText;
    public Text tiresLevelText;

    private void OnEnable()
    {
        ud = DataContainer.instance.upgradesData;
        UpdateAll();
    }

    void UpdateAll()
    {
        UpdateButton(ref engineLevelText, ud.engine, ref engineBtn, ref enginePriceText);
        UpdateButton(ref brakesLevelText, ud.brakes, ref brakesBtn, ref brakesPriceText);
        UpdateButton(ref tiresLevelText, ud.tires, ref tiresBtn, ref tiresPriceText);
    }


    void UpdateButton(ref Text lvlText,int level, ref Button button, ref Text priceText)
    {
        // With 4 prices, level 2 shows "LEVEL 3" and prices[3] as its price; at level 3, 3 + 1 >=
        // 4 marks it maxed, so the row shows "LEVEL 3" and hides its button.
        if (level + 1 >= prices.Length)
        {
            lvlText.text = "LEVEL " + level;
            button.gameObject.SetActive(false);
        }
        else
        {
            lvlText.text = "LEVEL " + (level+1);
            button.gameObject.SetActive(true);
            priceText.text = prices[level + 1].ToString();

            // The button stays visible but can be pressed only when userCash covers the next
            // price.
            if (DataContainer.instance.userCash >= prices[level + 1])
                button.interactable = true;
            else
                button.interactable = false;
        }
    }


    public void UpgradeEngine()
    {
        // UpdateAll below runs whether or not the purchase happened, so every row reflects the
        // current cash.
        if (DataContainer.instance.userCash >= prices[ud.engine + 1]) //proverka, est' li dostatochno deneg
        {
            DataContainer.instance.userCash -= prices[ud.engine + 1]; //vichitaem zaplachennuyu summu
            ud.engine++; //povishaem uroven'
        }
        UpdateAll();
    }

    public void UpgradeBrakes()
    {
        if (DataContainer.instance.userCash >= prices[ud.brakes + 1]) //proverka, est' li dostatochno deneg
        {
            DataContainer.instance.userCash -= prices[ud.brakes + 1]; //vichitaem zaplachennuyu summu
            ud.brakes++; //povishaem uroven'
        }
        UpdateAll();
    }

    public void UpgradeTires()
    {
        if (DataContainer.instance.userCash >= prices[ud.tires + 1]) //proverka, est' li dostatochno deneg
        {
            DataContainer.instance.userCash -= prices[ud.tires + 1]; //vichitaem zaplachennuyu summu
            ud.tires++; //povishaem uroven'
        }
        UpdateAll();
    }
}
