/*
 * Runs the upgrade shop for four tracks: fire speed, fire power, coins and offline earnings. Start
 * loads each level from PlayerPrefs, defaulting to 1, and publishes the instance through a static
 * singleton that other scripts read, such as tank reading fireSp. tabindex selects the shown
 * track, level mirrors that track's value, and the cost is always level * 5. tabclick switches
 * tracks. upgrade spends coins through GameEngine, raises and saves the level, and then refreshes
 * the header and cost.
 */
using UnityEngine;
using TMPro;

public class Upgrades : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI costTxt;
    public TextMeshProUGUI powerTxt;

    public int fireSp = 0;
    public int firePw = 0;
    public int coinC = 0;
    public int offlineE = 0;

    /// <summary>
    /// This mirrors the selected track's level. For example, level 3 costs 15 coins.
    /// </summary>
    int level = 0;
    int tabindex = 1;
    int currentcost = 0;

    public static Upgrades singleton;

    // Start is called before the first frame update
    void Start()
    {
        singleton = this;
        fireSp = PlayerPrefs.GetInt("speedlevel", 1);
        firePw = PlayerPrefs.GetInt("powerlevel", 1);
        coinC = PlayerPrefs.GetInt("coinlevel", 1);
        offlineE = PlayerPrefs.GetInt("offlinelevel", 1);
        tabindex = 1;
        level = fireSp;
        updateHeader();
        currentcost = level * 5;
        costTxt.SetText(currentcost.ToString());
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Any tag other than the three checked ones falls through to the offline earnings track.
    /// </summary>
    public void tabclick(GameObject button)
    {
        if (button.tag == "firespeed")
        {
            tabindex = 1;
            level = fireSp;
        }
        else if (button.tag == "firepower")
        {
            tabindex = 2;
            level = firePw;
        }
        else if (button.tag == "coins")
        {
            tabindex = 3;
            level = coinC;
        }
        else
        {
            tabindex = 4;
            level = offlineE;
        }
        updateHeader();
        currentcost = level * 5;
        costTxt.SetText(currentcost.ToString());
    }

    void updateHeader()
    {
        if (tabindex == 1)
        {
            header.SetText("Fire speed lv:" + level);
        }
        else if (tabindex == 2)
        {
            header.SetText("Fire power lv:" + level);
        }
        else if (tabindex == 3)
        {
            header.SetText("Coins lv:" + level);
        }
        else
        {
            header.SetText("Offline earnings lv:" + level);
        }
    }

    public void upgrade()
    {
        // Having exactly the cost is enough: 15 coins buys a level-3 upgrade. If there are too few
        // coins, nothing changes and nothing is shown.
        if (GameEngine.singleton.coins >= currentcost)
        {
            GameEngine.singleton.purchase(currentcost);
            if (tabindex == 1)
            {
                fireSp += 1;
                // The level is saved at once so that the next Start loads the new value.
                PlayerPrefs.SetInt("speedlevel", fireSp);
                level = fireSp;
            }
            else if (tabindex == 2)
            {
                firePw += 1;
                PlayerPrefs.SetInt("powerlevel", firePw);
                level = firePw;
            }
            else if (tabindex == 3)
            {
                coinC += 1;
                PlayerPrefs.SetInt("coinlevel", coinC);
                level = coinC;
            }
            else
            {
                offlineE += 1;
                PlayerPrefs.SetInt("offlinelevel", offlineE);
                level = offlineE;
            }
            // The display refreshes after the increment, so going from level 3 to 4 shows a cost
            // of 20.
            updateHeader();
            currentcost = level * 5;
            costTxt.SetText(currentcost.ToString());
        }

    }
}
