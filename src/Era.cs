/*
 * Tracks the player's era, stored in shared era data, and swaps turn and road sprites to match it.
 * Start takes the data from Player, then refreshes sprites one frame later through a coroutine.
 * TryToAddEra advances the era only when the weakest stand and the storehouse meet level
 * thresholds. AddEra then saves the data through Player and refreshes the sprites.
 */
using System.Collections;
using UnityEngine;

public class Era : Singleton<Era>
{
    [HideInInspector] public int maxEra = 5;

    public SpriteRenderer upperTurn;       // Reference to the upper turn image in scene
    public SpriteRenderer lowerTurn;       // Reference to the lower turn image in scene
    public SpriteRenderer storehouseRoad;  // Reference to the storehouse road in scene
    public SpriteRenderer departureRoad;   // Reference to the departure road is scene

    EraData eraData;  

    // Start is called before the first frame update
    void Start()
    {
        eraData = Singleton<Player>.Instance.eraData;
        StartCoroutine(UpdateEraAppearanceInNextFrame());
    }

    void UpdateEraAppearance()
    {
        // Turn sprites index one behind the era, floored at zero: era 1 and era 2 use sprite 0 and
        // sprite 1, and era 4 uses sprite 3.
        int ind = era > 1 ? era - 1 : 0;

        upperTurn.sprite = Resources.LoadAll<Sprite>("Sprites/Turns/upper/upper turn-0")[ind];
        lowerTurn.sprite = Resources.LoadAll<Sprite>("Sprites/Turns/lower/lower turn-0")[ind];
        
        // Roads index by the era itself and only change below maxEra, so reaching era 5 leaves the
        // era 4 roads in place.
        if (era < maxEra)
        {
            storehouseRoad.sprite = Resources.LoadAll<Sprite>("Sprites/Roads/road storehouse-0")[era];
            departureRoad.sprite = Resources.LoadAll<Sprite>("Sprites/Roads/road departure-0")[era];
        }
    }
    int GetMinStandUpgradeLevel()
    {
        // Seeding with the first stand's maxLevel caps the result at that value while the loop
        // finds the lowest level.
        int minLevel = Singleton<ProductionController>.Instance.stands[0].maxLevel;

        foreach (Stand stand in Singleton<ProductionController>.Instance.stands)
        {
            if (stand.level < minLevel)
            {
                minLevel = stand.level;
            }
        }

        return minLevel;
    }
    public void TryToAddEra()
    {
        const int standLevelMultiplier = 5;
        const int storehouseLevelMultiplier = 10;

        // At era 2, every stand must be at level 9 or higher and the storehouse at level 19 or
        // higher. An era of 0 never advances here.
        if (   era >= 1                     && 
               era < maxEra                 &&
               GetMinStandUpgradeLevel() >= standLevelMultiplier * era - 1 &&
               Singleton<Storehouse>.Instance.level >= storehouseLevelMultiplier * era - 1)
        {
            AddEra();
        }
    }

    public void AddEra()
    {
        eraData.era++;
        Singleton<Player>.Instance.SaveEra(eraData);
        UpdateEraAppearance();
    }

    int era
    {
        get { return eraData.era; }
    }

    #region CoroutineFunctions

    IEnumerator UpdateEraAppearanceInNextFrame()
    {
        yield return null;
        UpdateEraAppearance();
    }

    #endregion

}
