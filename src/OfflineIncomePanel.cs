/*
 * Shows a panel reporting the income earned while the player was away: an offline duration and
 * three amounts, each made of digits that spin randomly before settling on their final values.
 * ShowPanel hands OnShowPanel to PanelManager; that callback fills six time slots, starts the
 * amount digit animations and wires the buttons. SetIncomeAndWorkerWages supplies the amounts
 * separately, storing the final character for each digit slot in a dictionary keyed by hierarchy
 * path. Amount digits keep spinning until that dictionary holds entries, then each takes its
 * character and removes its key, and the take buttons unlock once it is empty. The suffix and dot
 * lists that SetAmount fills are read by a counter that SetIncomeAndWorkerWages advances, so both
 * must visit the three containers in the same order, and the lists must be filled first.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OfflineIncomePanel : Singleton<OfflineIncomePanel>
{
    private GameObject offlineIncome;
    private GameObject timeContainer;
    private Button takeButton;
    private Button extraTakeButton;
    private List<Button> closeButtons = new List<Button>();
    private const string EarningsFromSalesContainer = "Earnings from sales container";
    private const string EmployeeRemunerationContainer = "Employee remuneration container";
    private const string InTotalContainer = "In total container";
    /// <summary>
    /// Offline duration in seconds, turned into a TimeSpan by SetOfflineTime.
    /// </summary>
    private int offlineTime;
    private ulong amountEarning;
    private ulong amountEmployeeRemuneration;
    /// <summary>
    /// Index into dots and suffixCharacters for the next amount passed to
    /// GetDisplayedAmountWithoutSuffix; one step per call.
    /// </summary>
    private int numberOfActivatedDigits;
    /// <summary>
    /// Set only by OnNoIncome; it stops every spinning loop in AnimateDigit at its next check.
    /// </summary>
    private bool skipReverseCountDown;
    /// <summary>
    /// Becomes true once any amount digit's animation time runs out, so suffixes and dots prepared
    /// after that point appear without delay.
    /// </summary>
    private bool isUpdateSuffixCoroutineRunning;
    private List<GameObject> dots = new List<GameObject>();
    private List<GameObject> suffixCharacters = new List<GameObject>();
    private const float DelayToStartUpdateSuffixCoroutine = 1.25f;
    /// <summary>
    /// Serves as both the wait between spin steps and the amount taken off animationTime each step,
    /// so animationTime counts roughly in seconds.
    /// </summary>
    private float animationSpeedMultiplier = 0.05f;
    /// <summary>
    /// Maps a path such as "In total container/Amount container/Amount 2" to the character that
    /// slot settles on; an empty map means no amounts have been supplied yet, or every slot has
    /// finished.
    /// </summary>
    private Dictionary<string, char> letterAndDigitsOfAmounts = new Dictionary<string, char>();
    
    public void ShowPanel(int offlineTime)
    {
        this.offlineTime = offlineTime;

        Singleton<PanelManager>.Instance.ShowPanel(gameObject,
            "Przychód offline",
            Background.Large,
            Panel.OfflineIncome,
            false,
            null,
            OnShowPanel,
            null,
            null,
            null,
            null,
            false,
            false);

        Button closeButton = Singleton<PanelManager>.Instance.GetCloseButton(Panel.OfflineIncome);
        // This PanelManager close button stays hidden until OnNoIncome shows every entry in
        // closeButtons.
        closeButton.gameObject.SetActive(false); // the player has to get the reward
        closeButtons.Add(closeButton);
    }

    private void OnShowPanel(GameObject panel)
    {
        // SetOfflineTime must run first because it assigns offlineIncome, which SetAmounts and
        // UpdateButtons search.
        SetOfflineTime(panel);
        SetAmounts();
        UpdateButtons();
    }

    public void SetIncomeAndWorkerWages(ulong amountEarning, ulong amountEmployeeRemuneration)
    {
        // amountEarning is unsigned, so this catches only zero; the remuneration is then zeroed as
        // well and the no-income path starts after one second.
        if (amountEarning <= 0)
        {
            amountEarning = 0;
            amountEmployeeRemuneration = 0;
            StartCoroutine(OnNoIncome(1f));
        }

        this.amountEarning = amountEarning;
        this.amountEmployeeRemuneration = amountEmployeeRemuneration;
        // Keep this order (sales, remuneration, total) matching SetAmounts, since each call reads
        // the dot and suffix at the next index. The sales line shows the net earning plus the
        // wages, while the total shows only the net earning. Dictionary.Add throws if called again
        // while the earlier keys are still present.
        AddAnimatedDigits(EarningsFromSalesContainer, amountEarning + amountEmployeeRemuneration);
        AddAnimatedDigits(EmployeeRemunerationContainer, amountEmployeeRemuneration);
        AddAnimatedDigits(InTotalContainer, amountEarning);
    }
    
    private void UpdateButtons()
    {
        GameObject buttonsContainer = offlineIncome.transform.Find("Buttons container").gameObject;

        takeButton = buttonsContainer.transform.Find("Take")
            .GetComponent<Button>();
        extraTakeButton = buttonsContainer.transform.Find("Take x2")
            .GetComponent<Button>();

        takeButton.onClick.AddListener(
            delegate
            {
                Take(false);
            });
        // Both take buttons stay disabled until OnAnimationsOfDigitsAreFinished enables them.
        takeButton.interactable = false;

        extraTakeButton.onClick.AddListener(
            delegate
            {
                Take(true);
            });
        extraTakeButton.interactable = false;

        Button closeButton = buttonsContainer.transform.Find("Close")
            .GetComponent<Button>();
        closeButton.onClick.AddListener(
            delegate
            {
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.OfflineIncome);
            }
        );

        // This "Close" button is also collected so OnNoIncome can show it.
        closeButtons.Add(closeButton);
    }

    private void Take(bool isDouble)
    {
        // Doubling uses unchecked ulong arithmetic by default, so an earning above half of
        // ulong.MaxValue would wrap. The ad is shown only after the money has been added.
        Player.AddMoney(amountEarning * (isDouble ? 2UL : 1UL));
        if (isDouble)
        {
            Singleton<Ads>.Instance.ShowAd();
        }
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.OfflineIncome);
    }

    private void SetOfflineTime(GameObject parentOfOfflineIncomePanel)
    {
        var time = TimeSpan.FromSeconds(offlineTime);

        offlineIncome = parentOfOfflineIncomePanel.transform.Find("Container").gameObject;
        GameObject offlineTimeContainer = offlineIncome.transform.Find("Offline time container").gameObject;
        timeContainer = offlineTimeContainer.transform.Find("Time container").gameObject;

        // Under 100 hours the display is HHMMSS, with whole days folded into the hours. For
        // example, 90061 s is 1 d 1 h 1 min 1 s, which becomes "250101".
        if (time.TotalHours < 100)
        {
            string hours = Convert.ToInt32(time.Hours + time.Days * 24).ToString("D2");
            string minutes = time.Minutes.ToString("D2");
            string seconds = time.Seconds.ToString("D2");
            UpdateTimeContainer(hours + minutes + seconds);
        }
        else if (time.TotalDays < 100)
        {
            string days = time.Days.ToString("D2");
            string hours = time.Hours.ToString("D2");
            string minutes = time.Minutes.ToString("D2");
            UpdateTimeContainer(days + hours + minutes);
            timeContainer.transform.Find("HH").GetComponent<TextMeshProUGUI>().text = "DD";
            timeContainer.transform.Find("MM").GetComponent<TextMeshProUGUI>().text = "HH";
            timeContainer.transform.Find("SS").GetComponent<TextMeshProUGUI>().text = "MM";
        }
        else
        {
            int days = 0;
            // Counts whole 30-day blocks shown in the first pair, stopping when 30 or fewer days
            // remain. For example, 150 days gives 4 blocks with 30 days left, displayed as "04",
            // "30", "00".
            while (time.TotalDays > 30)
            {
                days++;
                time = time.Subtract(TimeSpan.FromDays(30));
            }
            if (days < 100)
            {
                string daysInStr = days.ToString("D2");
                string hours = time.Days.ToString("D2");
                string minutes = time.Hours.ToString("D2");
                UpdateTimeContainer(daysInStr + hours + minutes);
                timeContainer.transform.Find("HH").GetComponent<TextMeshProUGUI>().text = "MM";
                timeContainer.transform.Find("MM").GetComponent<TextMeshProUGUI>().text = "DD";
                timeContainer.transform.Find("SS").GetComponent<TextMeshProUGUI>().text = "HH";
            }
            else
            {
                // At 100 or more blocks the duration cannot fit in two digits, so the time display
                // is hidden.
                offlineTimeContainer.transform.Find("Offline time").gameObject.SetActive(false);
                timeContainer.SetActive(false);
            }
        }

        float delay = 0.25f;
        foreach (Transform child in timeContainer.transform)
        {
            var tmp = child.GetComponent<TextMeshProUGUI>();
            // Unit labels carry a TextMeshProUGUI directly and are skipped. Only the digit boxes,
            // whose text sits on a "Text" child, animate, and each box starts 0.25 s later than
            // the one before.
            if (tmp == null)
            {
                StartCoroutine(AnimateDigit(child.transform.Find("Text").GetComponent<TextMeshProUGUI>(), delay, true));
                delay += 0.25f;
            }
        }
    }

    /// <summary>
    /// Expects at least six characters and writes them in order into the hour, minute and second
    /// slots, so the values set here are the ones AnimateDigit later restores.
    /// </summary>
    private void UpdateTimeContainer(string time)
    {
        timeContainer.transform.Find("Hour 1/Text").GetComponent<TextMeshProUGUI>().text = time[0].ToString();
        timeContainer.transform.Find("Hour 2/Text").GetComponent<TextMeshProUGUI>().text = time[1].ToString();
        timeContainer.transform.Find("Minute 1/Text").GetComponent<TextMeshProUGUI>().text = time[2].ToString();
        timeContainer.transform.Find("Minute 2/Text").GetComponent<TextMeshProUGUI>().text = time[3].ToString();
        timeContainer.transform.Find("Second 1/Text").GetComponent<TextMeshProUGUI>().text = time[4].ToString();
        timeContainer.transform.Find("Second 2/Text").GetComponent<TextMeshProUGUI>().text = time[5].ToString();
    }
    
    private void SetAmounts()
    {
        const string amountContainerName = "/Amount container";

        // Income - earnings from sales
        ulong amount = amountEarning + amountEmployeeRemuneration;
        float delay = 0.25f;
        GameObject amountContainerParent = offlineIncome.transform.Find(EarningsFromSalesContainer + amountContainerName).gameObject;
        SetAmount(amount, amountContainerParent, DelayToStartUpdateSuffixCoroutine);

        // Employee remuneration
        amountContainerParent = offlineIncome.transform.Find(EmployeeRemunerationContainer + amountContainerName).gameObject;
        SetAmount(amountEmployeeRemuneration, amountContainerParent, DelayToStartUpdateSuffixCoroutine + delay);

        // In total (only income)
        amountContainerParent = offlineIncome.transform.Find(InTotalContainer + amountContainerName).gameObject;
        SetAmount(amountEarning, amountContainerParent, DelayToStartUpdateSuffixCoroutine + delay * 2);
    }

    private void SetAmount(ulong amount, GameObject container, float firstAnimationDelay)
    {
        // Slots are set up from 3 down to 1, but each delay grows with the slot number. For the
        // sales container this gives 1.5 s, 1.75 s and 2.0 s for slots 1 to 3.
        for (int i = 3; i > 0; i--)
        {
            TextMeshProUGUI digit = container.transform.Find("Amount " + i + "/Text").GetComponent<TextMeshProUGUI>();
            StartCoroutine(AnimateDigit(digit, firstAnimationDelay + i * 0.25f, false));
        }

        // Appended in call order; GetDisplayedAmountWithoutSuffix reads these lists by
        // numberOfActivatedDigits.
        dots.Add(container.transform.Find("Dot").gameObject);
        suffixCharacters.Add(container.transform.Find("Suffix").gameObject);
    }

    private void OnAnimationsOfDigitsAreFinished()
    {
        // Called when the last amount key is consumed. With zero earnings the take buttons stay
        // disabled.
        if (amountEarning > 0)
        {
            takeButton.interactable = true;
            extraTakeButton.interactable = true;
        }
    }

    #region Animation

    private string GetDisplayedAmountWithoutSuffix(ulong amount)
    {
        string amountDisplayed = DisplayedAmount.GetDisplayedAmount(amount);

        string suffix = string.Empty;

        // this char have to be removed from amount that will be displayed
        while(char.IsLetter(amountDisplayed[amountDisplayed.Length - 1]))
        {
            suffix += amountDisplayed[amountDisplayed.Length - 1];
            amountDisplayed = amountDisplayed.Remove(amountDisplayed.Length - 1);
        }

        float delayMultiplayer = 0.4f;
        // Indexes 0, 1 and 2 give suffix delays of 0.85 s, 1.25 s and 1.65 s. Dot delays are half
        // a second earlier: 0.35 s, 0.75 s and 1.15 s.
        float delay = DelayToStartUpdateSuffixCoroutine + (numberOfActivatedDigits - 1) * delayMultiplayer;
        StartCoroutine(UpdateSuffix(isUpdateSuffixCoroutineRunning ? 0 : delay, suffixCharacters[numberOfActivatedDigits].GetComponent<TextMeshProUGUI>(), suffix));
        StartCoroutine(UpdateDot(isUpdateSuffixCoroutineRunning ? 0 : delay - 0.5f, amountDisplayed, dots[numberOfActivatedDigits]));

        numberOfActivatedDigits++;

        // Without suffix and without '.' so there should be only ints at the end 
        if (amountDisplayed.Contains("."))
        {
            amountDisplayed = amountDisplayed.Replace(".", string.Empty);
        }

        return amountDisplayed;
    }

    private void AddAnimatedDigits(string prefix, ulong amount)
    {
        string amountText = GetDisplayedAmountWithoutSuffix(amount);

        // Leading zeros fill the string to the three slot keys. A longer string would add keys for
        // slots beyond "Amount 3".
        while (amountText.Length < 3) // prefab: 3 x Text (Amount)
        {
            amountText = "0" + amountText;
        }

        int suffixNumber = 0;

        // Key: Earnings from sales container/Amount container/Amount 1
        // Key: Earnings from sales container/Amount container/Amount 2
        // Key: Earnings from sales container/Amount container/Amount 3
        foreach (char digit in amountText)
        {
            suffixNumber++;
            string key = prefix + "/Amount container/Amount " + suffixNumber;
            letterAndDigitsOfAmounts.Add(key, digit);
        }
    }

    // Animation of single digit
    IEnumerator AnimateDigit(TextMeshProUGUI digit, float animationTime, bool isTimeDigit)
    {
        string initialDigit = digit.text;
        int tries;

        // Animation is working until its time is up and, for amounts, until the digits to display are known
        while(!skipReverseCountDown && (animationTime > 0 || !isTimeDigit && letterAndDigitsOfAmounts.Count == 0))
        {
            string current = digit.text;
            tries = 0;

            // Draws up to six random digits to get one that differs from the current text, so the
            // spin visibly changes.
            do
            {
                digit.text = UnityEngine.Random.Range(0, 10).ToString();
                tries++;
            } while (current == digit.text && tries <= 5);

            animationTime -= animationSpeedMultiplier;

            if (!isTimeDigit
                && !isUpdateSuffixCoroutineRunning
                && animationTime <= 0)
            {
                isUpdateSuffixCoroutineRunning = true;
            }

            yield return new WaitForSeconds(animationSpeedMultiplier);
        }
        
        if (isTimeDigit)
        {
            digit.text = initialDigit;
        }
        else
        {
            // Rebuilds the same path that AddAnimatedDigits used as the key, from the Text
            // object's parent, grandparent and great-grandparent names.
            string key = digit.transform.parent.parent.parent.name
                + "/" + digit.transform.parent.parent.name
                + "/" + digit.transform.parent.name;

            digit.text = letterAndDigitsOfAmounts[key].ToString();
            letterAndDigitsOfAmounts.Remove(key);

            // Only the final slot to finish finds the map empty, which unlocks the take buttons.
            if (letterAndDigitsOfAmounts.Count == 0)
            {
                OnAnimationsOfDigitsAreFinished();
            }
        }
    }

    IEnumerator UpdateDot(float delay, string amount, GameObject dot)
    {
        yield return new WaitForSeconds(delay);

        // The dot is shown only when the formatted amount contained a decimal point.
        if (amount.Contains("."))
        {
            dot.SetActive(true);
        }
    }

    IEnumerator UpdateSuffix(float delay, TextMeshProUGUI suffix, string suffixText)
    {
        yield return new WaitForSeconds(delay);
        suffix.text = suffixText;
    }

    IEnumerator OnNoIncome(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Assumes UpdateButtons has already assigned the take buttons before this delay ends. The
        // flag makes every still-spinning digit settle immediately, and the collected close
        // buttons, including the one hidden in ShowPanel, become the only way to leave the panel.
        skipReverseCountDown = true;
        takeButton.gameObject.SetActive(false);
        extraTakeButton.gameObject.SetActive(false);

        foreach (var button in closeButtons)
        {
            button.gameObject.SetActive(true);
        }
    }

    #endregion
}
