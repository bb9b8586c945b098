/*
 * Counts collected pickups. AddStar raises the level's diamond or coin tally, plays the matching
 * top-bar pop, and then refreshes the displayed totals.
 */
using UnityEngine;


public class StarModule : MonoBehaviour
{
    internal Transform starParent;

    void Awake()
    {
        if (!starParent) {
            starParent = new GameObject("Stars").transform;
        }
    }

    public void AddStar (Star.Type type)
    {
        if (type == Star.Type.diamond) {
            G.record.levelDiamondCount++;
            G.ui.topBar.DiamondPop();
        }
        else if (type == Star.Type.coin) {
            G.record.levelCoinCount++;
            G.ui.topBar.CoinPop();
        }

        // Other star types change no count but still refresh the display.
        G.ui.RefreshDiamondsAndCoins();
    }
}
