/*
 * Runs the game's side menus. It slides the left and right panels by a fixed offset, keeps their
 * buttons' interactability in step with that state, and sends menu button clicks to the singleton
 * panels they open. Sliding the left panel also swaps its two arrow buttons after a short delay,
 * using a coroutine. The ranking and fans-duel buttons first need a country; if none is chosen,
 * the target panel is handed to the country picker as a callback. The country flag is set one
 * frame after Start and shifted along x by its aspect ratio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Menu : Singleton<Menu>
{
    [Tooltip("When to change sprite in left menu button after clicking.")]
    public float leftMenuSpriteChangeDelay = 0.15f;

    public GameObject leftMenu; //static left menu
    public GameObject rightMenu; //right menu that moves left and right
    public GameObject leftMenuHiddenButton; //small arrow on left menu to get it back
    public GameObject leftMenuVisibleButton; //small arrow on left menu to hide it 

    public List<Button> leftMenuButtons; //buttons on left menu - need reference to make them uninteractable
    public List<Button> rightMenuButtons; //buttons on right menu - need reference to make them uninteractable
    
    public GameObject flag;
    
    //Vertical moving menu
    bool isLeftMenuHidden = false;
    bool isRightMenuHidden = false;
    
    
    /// <summary>
    /// Both panels move only along x, by 74.5 units; each move call flips the sign, so a second
    /// call undoes the first.
    /// </summary>
    Vector3 moveMenuDistance = new Vector3(-74.5f, 0);

    public void MoveRightPanel()
    {
        // Moves by -74.5 on x while not hidden and by +74.5 while hidden. After the flag flips,
        // each right button's interactable state equals the new flag.
        rightMenu.transform.localPosition = rightMenu.transform.localPosition + moveMenuDistance * (isRightMenuHidden ? -1 : 1);
        isRightMenuHidden = !isRightMenuHidden;
        foreach (Button button in rightMenuButtons)
        {
            button.interactable = isRightMenuHidden;
        }
    }

    public void MoveLeftPanel()
    {
        // The sign here is the reverse of the right panel's, so the first call moves the left
        // panel by +74.5 on x.
        leftMenu.transform.localPosition = leftMenu.transform.localPosition + moveMenuDistance * (isLeftMenuHidden ? 1 : -1);
        isLeftMenuHidden = !isLeftMenuHidden;
		//arrows apears after menu wait for anim end
		StartCoroutine(TurnOnAndOffLeftMenuButtons(leftMenuSpriteChangeDelay));
        foreach (Button button in leftMenuButtons)
        {
            // The button named "Company button" also needs LeaveCompany.CanJoinCompany() to be
            // true. Every other button follows the flag alone.
            button.interactable = isLeftMenuHidden && (button.name != "Company button" || Singleton<LeaveCompany>.Instance.CanJoinCompany());
        }
    }
    
    public void ShowLeftPanel()
    {
        // Only moves when the flag is false, so repeated calls never push the panel past one
        // offset.
        if (!isLeftMenuHidden)
            MoveLeftPanel();
    }

    public void UpdateFlag()
    {
        Sprite s = Singleton<Flags>.Instance.GetCountryFlag(Singleton<Player>.Instance.countryCode);
        if (s != null)
        {
            flag.GetComponent<Image>().sprite = s;
            var flagWidth = s.bounds.size.x;
            var flagHeight = s.bounds.size.y;
            var widestFlagAspect = 2f;
            // A 3:2 flag has aspect 1.5, which is 0.5 short of 2. That gives a shift of 0.5 * 9.3
            // = 4.65 to the left, while a 2:1 flag stays put. Each call subtracts from the current
            // position, so shifts add up over calls.
            var aspectShortOfWidest = widestFlagAspect - flagWidth / flagHeight;
            var shiftPerAspectUnit = 9.3f;
            RectTransform flagRect = flag.GetComponent<RectTransform>();
            flagRect.localPosition = flagRect.localPosition - new Vector3(aspectShortOfWidest * shiftPerAspectUnit, 0, 0);
            flag.SetActive(true);
        }
        else
        {
            // With no sprite for the country code, the flag is hidden and its position is left
            // alone.
            flag.SetActive(false);
        }
    }

	IEnumerator TurnOnAndOffLeftMenuButtons(float delay)
	{
		yield return new WaitForSeconds(delay);
		// Reads the flag when the delay ends, not when the coroutine starts, so the arrows match
		// the latest state.
		leftMenuHiddenButton.SetActive(!isLeftMenuHidden);
        leftMenuVisibleButton.SetActive(isLeftMenuHidden);
	}

	public void ProductionButton()
	{
	    Singleton<ProductionPanel>.Instance.ShowAllCarsPanel(true);
	}

    public void RawMaterialsButton()
    {
        Singleton<RawMaterials>.Instance.ShowPanel(true);
    }

    public void DailyLoginButton()
    {
        Singleton<DailyLoginPanel>.Instance.Show(true);
    }
    
    public void TasksButton()
    {
        Singleton<TasksPanel>.Instance.Show(true);
    }

    public void CompanyButton()
    {
        Singleton<Company>.Instance.ShowPanel();
    }

    public void FansDuelButton()
    {
        // With no country chosen, the fans battle panel opens only through the callback after a
        // country is picked.
        if (!Singleton<ChoosingCountry>.Instance.WasCountrySelected())
            Singleton<ChoosingCountry>.Instance.ShowPanel(() => { Singleton<FansBattle>.Instance.ShowPanel(); });
        else 
        {
            Singleton<FansBattle>.Instance.ShowPanel();
        }
    }

    public void AchievementsButton()
    {
        Singleton<AchievementsPanel>.Instance.Show(true);
    }

    public void BonusesButton()
    {
        Singleton<BonusesPanel>.Instance.Show(true);
    }

    public void HumanResourcesButton()
    {
        Singleton<HumanResources>.Instance.Show();
    }

    public void RankingButton()
    {
        if (!Singleton<ChoosingCountry>.Instance.WasCountrySelected())
            Singleton<ChoosingCountry>.Instance.ShowPanel(() =>
            {
                Singleton<Ranking>.Instance.ShowPanel(Singleton<Ranking>.Instance.firstOrSelectedTab, true);
            });
        else 
        {
            Singleton<Ranking>.Instance.ShowPanel(Singleton<Ranking>.Instance.firstOrSelectedTab, true);
        }
        
    }

    public void MailboxButton()
    {
        Singleton<MailboxPanel>.Instance.Show(true);
    }

    public void MapButton()
    {
        // The map panel is found at "Panels/Map" under this object's parent. Its setup callback
        // wires the Close button to close Panel.Map.
        Singleton<PanelManager>.Instance.ShowPanel(transform.parent.Find("Panels/Map").gameObject, "Uwaga!",
            Background.BlackOpacity50, Panel.Map, true, Direction.Left, (panel) =>
            {
                panel.transform.Find("Close").GetComponent<Button>().onClick.AddListener(() =>
                {
                    Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Map);
                });
            }, null, null, null, null, false, false);
    }

    private void Start()
    {
        StartCoroutine(UpdateFlagInNextFrame());
    }
    
    public IEnumerator UpdateFlagInNextFrame()
    {
        //Do it later to get flags instances
        yield return null;
        // Yielding null resumes the coroutine on the next frame before the flag is updated.
        UpdateFlag();
    }
}
