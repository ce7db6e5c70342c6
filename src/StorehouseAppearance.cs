/*
 * Drives a storehouse's visuals: its level-based sprite and placement, the progress bar shown
 * while a subassembly is being made, and the upgrade timer panel. OnStartUpgrading hides the
 * sprite, plays an upgrading animation and starts a coroutine that builds the timer panel and
 * refreshes it once per second. That panel's skip button gets a PayButton whose price is stored on
 * the storehouse and falls as the upgrade progresses. OnFinishUpgrading removes the panel and
 * animation and calls UpdateAppearance to show the sprite for the new level.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class StorehouseAppearance : MonoBehaviour {

  public Storehouse storehouse;
  [HideInInspector] public GameObject timerContainer;
  public GameObject upgradeButton;
  public SpriteRenderer graphicsContainer;
  public GameObject upgradingContainer;
  public GameObject timer;
  public StandAndStorehouseProgressbar storehouseProgressbar;

  public List<GameObject> positions;

  Text timerText;
  TextMeshProUGUI skipCrystalsButtonText;

  /// <summary>
  /// The upgrade button stays hidden while the progress bar is visible, and the reverse when work
  /// ends.
  /// </summary>
  public void CreateNewSubassemblyStarted(){
    upgradeButton.SetActive(false);
    storehouseProgressbar.gameObject.SetActive(true);
  }

  public void CreateNewSubassemblyFinished(){
    // Resets the bar before hiding it so it starts empty next time.
    storehouseProgressbar.SetValue(0f);
    storehouseProgressbar.gameObject.SetActive(false);
    upgradeButton.SetActive(true);
  }

  /// <summary>
  /// Levels run through four sprite sheets holding 21, 15 and 12 sprites, then the rest. For
  /// example, level 25 is not below 21 but is below 36, so it gives sheet 2, index 4.
  /// </summary>
  public Sprite GetStorehouseSprite(int level){
    int resourcesIdiotIndex;
    int spriteIndex;
    int l1 = 21; int l2 = 15; int l3 = 12;
    if(level < l1){
      resourcesIdiotIndex = level;
      spriteIndex = 1;
    } else if(level < l1 + l2){
      resourcesIdiotIndex = level - l1;
      spriteIndex = 2;
    } else if(level < l1 + l2 + l3){
      resourcesIdiotIndex = level - l1 - l2;
      spriteIndex = 3;
    } else {
      resourcesIdiotIndex = level - l1 - l2 - l3;
      spriteIndex = 4;
    }
    return Resources.LoadAll<Sprite>("Sprites/Storehouse/Storehouse " + spriteIndex)[resourcesIdiotIndex];
  }

  public void OnStartUpgrading(){
    StartCoroutine(UpdateUpgradingUI());
    graphicsContainer.gameObject.SetActive(false);
    // The animation becomes the first child of upgradingContainer, which OnFinishUpgrading
    // destroys.
    Instantiate(Resources.Load("Animations/Upgrading storehouse"), upgradingContainer.transform);
  }

  void showAd(){
    Singleton<Ads>.Instance.ShowAd();
    // Time is reduced right after ShowAd is called, without checking how the ad ended.
    storehouse.ReduceUpgradeTime();
  }

  void skipForCrystals(){
    storehouse.SkipUpgradeTime();
  }

  public void OnFinishUpgrading(){
    Destroy(timerContainer);
    graphicsContainer.gameObject.SetActive(true);
    UpdateAppearance();
    upgradeButton.SetActive(true);
    if(upgradingContainer.transform.childCount > 0){
      Destroy(upgradingContainer.transform.GetChild(0).gameObject);
    }
  }
  public void UpdateAppearance(){
    graphicsContainer.sprite = GetStorehouseSprite(storehouse.level);
    SetPosition();
  }
  /// <summary>
  /// Position objects are named by level numbers. The first one in list order whose number is at
  /// least the current level wins, so the list should be in ascending order. If none matches, the
  /// position stays as it is.
  /// </summary>
  void SetPosition(){
    foreach(GameObject position in positions){
      if(storehouse.level <= System.Convert.ToInt32(position.name)){
        graphicsContainer.gameObject.transform.position = position.transform.position;
        break;
      }
    }
  }

  float updateInterval = 1f;
  IEnumerator UpdateUpgradingUI(){
    upgradeButton.SetActive(false);
    InstantiateTimer();
    UpdateUpgradingTimeLeft();
    // The first wait is half an interval, so later refreshes fall midway between whole seconds.
    yield return new WaitForSeconds(updateInterval / 2f);
    // The loop ends once the elapsed time reaches the total. Nothing here hides the timer.
    while(storehouse.upgradingTimePassed < storehouse.upgradingTimeInSeconds){
      UpdateUpgradingTimeLeft();
      SetSkipCrystalsButtonText(storehouse.upgradingTimePassed / storehouse.upgradingTimeInSeconds);
      yield return new WaitForSeconds(updateInterval);
    }
  }

  void InstantiateTimer(){
    timerContainer = Instantiate(Resources.Load("Build or upgrade timer") as GameObject, timer.transform);

    string locKey_Work_is_being_continued = "Trwa modernizacja:";

    TextMeshProUGUI workIsBeingContinuedTMP = timerContainer.transform.Find("Frame/In progress").GetComponent<TextMeshProUGUI>();
    workIsBeingContinuedTMP.text = I2.Loc.LocalizationManager.GetTextTranslation(locKey_Work_is_being_continued);

    timerText = timerContainer.transform.Find("Frame/Time").GetComponent<Text>();
    Button skipCrystalsPirateButton = timerContainer.transform.Find("Skip currency button").GetComponent<Button>();
    skipCrystalsPirateButton.onClick.AddListener(skipForCrystals);
    skipCrystalsButtonText = skipCrystalsPirateButton.transform.Find("Skip").GetComponent<TextMeshProUGUI>();

    // The maximum skip price is computed for level + 2.
    storehouse.skipCrystalsMaxPrice = Singleton<UpgradeTimeAndPrice>.Instance.AmountOfCrystalsToSkipUpgradeOfParkingOrStorehouse(storehouse.level + 2);
    // The storehouse keeps this PayButton, so SetSkipCrystalsButtonText can update its price on
    // every tick.
    storehouse.payButton = skipCrystalsPirateButton.gameObject.AddComponent<PayButton>();

    SetSkipCrystalsButtonText(0);

    StartCoroutine(storehouse.payButton.UpdateSetInteractable(PayButtonType.Crystals, updateInterval));

    timerContainer.transform.Find("Reduce by 45% button").GetComponent<Button>().onClick.AddListener(showAd);
  }

  public void UpdateUpgradingTimeLeft(){
    float timeLeft = storehouse.upgradingTimeInSeconds - storehouse.upgradingTimePassed;
    timerText.text = DisplayedLeftTime.WithoutSquareBrackets(timeLeft);
  }

  void SetSkipCrystalsButtonText(float halfPriceFactor){
    // The price is ceil((1 − factor) × max), clamped to the range 1..max. With max 40 and factor
    // 0.25 it is 30. Near the end of the upgrade it bottoms out at 1.
    storehouse.payButton.price = System.Convert.ToUInt64(Mathf.Clamp(Mathf.CeilToInt((1f - halfPriceFactor) * storehouse.skipCrystalsMaxPrice), 1, storehouse.skipCrystalsMaxPrice));
    skipCrystalsButtonText.text = I2.Loc.LocalizationManager.GetTextTranslation("Pomiń") + " " + storehouse.payButton.price + " " + Sprites.crystalsSprite;
  }
}
