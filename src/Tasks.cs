/*
 * Runs the player's delivery tasks: it offers a set of randomly generated car-building tasks,
 * tracks the accepted one until it is completed or its time runs out, then enforces a waiting
 * period before new tasks are offered. All state lives in a TasksData object read from Player in
 * Start, and it is saved back through Player.SaveTasks after each change. Timers are coroutines on
 * this component, so Start restarts the pending countdown after a reload. The state moves from
 * NotSelected to Selected to WaitingForNewTask and back to NotSelected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class Tasks : Singleton<Tasks>
{
    /// <summary>
    /// Assigned in Start, so the properties below throw if they are read before Start has run.
    /// </summary>
    private TasksData data;


    [HideInInspector]
    public List<Task> tasksToSelectFrom
    {
        get { return data.tasksToSelectFrom; }
    }

    [HideInInspector]
    public int numberOfCarsBuilt
    {
        get { return data.numberOfCarsBuilt; }
    }

    /// <summary>
    /// Regenerates the offer at once, then refreshes the selection panel and plays its replace
    /// animation on this component.
    /// </summary>
    public void ChangeTasks()
    {
        CreateNewTasks();
        Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.SelectTask);
        StartCoroutine(Singleton<TasksPanel>.Instance.PlayReplaceTasksAnimation());
    }

    [HideInInspector]
    public float timeForNewTasksToBeAvailableInHours = 6.0f;
    [HideInInspector]
    public int priceInCrystalsToSkipWaiting = 5;
    [HideInInspector]
    public int numberOfTasksToSelectFrom = 3;

    /// <summary>
    /// Keeps the current offer unless none exists yet or it is older than the waiting period.
    /// </summary>
    public void OnInstantiateSelectTaskPanel()
    {
        if (tasksToSelectFrom == null || TasksToSelectAreTooOld())
        {
            CreateNewTasks();
        }
    }

    void Start()
    {
        // If the saved tasks data cannot be read, a fresh TasksData is created and saved instead.
        try
        {
            data = Singleton<Player>.Instance.tasksData;
        }
        catch
        {
            data = new TasksData();
            Singleton<Player>.Instance.SaveTasks(data);
        }

        try
        {
            // Restarts the failure timer for a task accepted in an earlier session, using the time
            // still left and clamping it to zero once it is overdue so the failure fires at once.
            if (state == TasksState.Selected)
            {
                double t = (data.selectedTask.FinishTime() - Player.DateTimeUtcNow()).TotalSeconds;
                StartCoroutine(TaskWasNotCompleted(t > 0 ? (float)t : 0f, data.selectedTask));
            }
        }
        catch
        {
            data = new TasksData();
            Singleton<Player>.Instance.SaveTasks(data);
        }
    }

    [HideInInspector]
    public Task selectedTask
    {
        get { return data.selectedTask; }
    }
    [HideInInspector]
    public TasksState state
    {
        get { return data.state; }
    }
    [HideInInspector]
    public System.DateTime timeWhenNewTasksWillBeAvailable
    {
        get { return data.timeWhenNewTasksWillBeAvailable; }
    }
    private System.DateTime timeWhenTasksWereCreated
    {
        get { return data.timeWhenTasksWereCreated; }
    }
    
    /// <summary>
    /// Only cars whose id matches the selected task count toward it. Completion fires when the
    /// count equals the target exactly. Data is saved whenever a task is active, even for a
    /// non-matching car.
    /// </summary>
    public void CarWasBuilt(CarInformation carInfo)
    {
        if (selectedTask != null)
        {
            if (selectedTask.carId == carInfo.id)
            {
                data.numberOfCarsBuilt += 1;
                if (numberOfCarsBuilt == selectedTask.numberOfCarsToBuild)
                    TaskWasCompleted();
            }
            Singleton<Player>.Instance.SaveTasks(data);
        }
    }

    /// <summary>
    /// The failure coroutine is started with the task's full time and a reference to this task, so
    /// a later completion or replacement cancels it in effect.
    /// </summary>
    public void AcceptTask(Task task)
    {
        data.state = TasksState.Selected;
        data.selectedTask = task;

        selectedTask.Start();

        StartCoroutine(TaskWasNotCompleted(task.time, selectedTask));

        Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.SelectTask);
        Singleton<Player>.Instance.SaveTasks(data);
    }

    public IEnumerator TaskWasNotCompleted(float waitingTimeInSeconds, Task selectedTask)
    {
        yield return new WaitForSeconds(waitingTimeInSeconds);

        // Compares the captured task with the current one: after completion TaskEnded sets it to
        // null, so a stale timer does nothing.
        if (this.selectedTask == selectedTask)
        {
            Singleton<Mailbox>.Instance.AddMessage(LocalizationManager.GetTextTranslation("Niestety, zadanie nie zostało wykonane"));
            TaskEnded();
            Singleton<Sounds>.Instance.PlaySound(SoundName.TaskFailed);
        }
    }

    private void TaskWasCompleted()
    {
        // DoNotShowNextAnimation is called before each of the three reward additions.
        Singleton<PaymentAnimation>.Instance.DoNotShowNextAnimation();
        Player.AddMoney(selectedTask.priceMoney);
        Singleton<PaymentAnimation>.Instance.DoNotShowNextAnimation();
        Player.AddFans(selectedTask.priceFans);
        Singleton<PaymentAnimation>.Instance.DoNotShowNextAnimation();
        Player.AddCrystals(selectedTask.priceCrystals);

        // Must run before TaskEnded, which clears selectedTask, and AddMessage reads the rewards
        // from it.
        AddMessage();

        TaskEnded();
        Singleton<Achievements>.Instance.AddAmountToAchievement(1, AchievementType.Task);
        Singleton<Sounds>.Instance.PlaySound(SoundName.TaskCompleted);
    }

    private void TaskEnded()
    {
        data.numberOfCarsBuilt = 0;
        data.selectedTask = null;
        data.state = TasksState.WaitingForNewTask;
        // Starts the waiting period, six hours by default, measured from now.
        data.timeWhenNewTasksWillBeAvailable = Player.DateTimeUtcNow().AddHours(timeForNewTasksToBeAvailableInHours);

        StartCoroutine(CheckIfWaitingTimeWasFinished((float)(timeWhenNewTasksWillBeAvailable - Player.DateTimeUtcNow()).TotalSeconds));
        Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.TaskSelected);

        Singleton<Player>.Instance.SaveTasks(data);
    }

    public void NewTasksAreAvailable(bool showGameNotification = true)
    {
        // The state is set before CreateNewTasks, which saves the data, so the NotSelected state
        // is saved too.
        data.state = TasksState.NotSelected;
        CreateNewTasks();

        if (showGameNotification)
            Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.WaitingForNewTask);
        
    }

    private IEnumerator CheckIfWaitingTimeWasFinished(float waitingTimeInSeconds)
    {
        yield return new WaitForSeconds(waitingTimeInSeconds);

        // Re-checks state and clock when the wait ends, since the state may have changed while the
        // coroutine waited.
        if (state == TasksState.WaitingForNewTask && timeWhenNewTasksWillBeAvailable < Player.DateTimeUtcNow())
        {
            NewTasksAreAvailable();
        }
    }

    private bool TasksToSelectAreTooOld()
    {
        return (Player.DateTimeUtcNow() - timeWhenTasksWereCreated).TotalHours > timeForNewTasksToBeAvailableInHours;
    }
    
    private void AddMessage()
    {
        // The translation key is this prefix plus one digit per reward shown. With money and
        // crystals it ends in "12", and the translated text's /1/ and /2/ are then filled with the
        // money and crystal amounts, in money, fans, crystals order.
        string message = "Zadanie wykonane. Otrzymałeś ";
        bool moneyChanged = selectedTask.priceMoney > 0;
        bool fansChanged = selectedTask.priceFans > 0;
        bool crystalsChanged = selectedTask.priceCrystals > 0;

        List<string> displayedValues = new List<string>();

        if (moneyChanged)
            displayedValues.Add(DisplayedAmount.GetDisplayedAmount(selectedTask.priceMoney) + " " + Sprites.moneySprite);
        if (fansChanged)
            displayedValues.Add(DisplayedAmount.GetDisplayedAmount(selectedTask.priceFans) + " " + Sprites.fansSprite);
        if (crystalsChanged)
            displayedValues.Add(DisplayedAmount.GetDisplayedAmount(selectedTask.priceCrystals) + " " + Sprites.crystalsSprite);
        
        for (int i = 1; i <= displayedValues.Count; i++)
            message += i;
        message = LocalizationManager.GetTextTranslation(message);

        for (int i = 1; i <= displayedValues.Count; i++)
            message = message.Replace("/" + i + "/", displayedValues[i - 1]);

        Singleton<Mailbox>.Instance.AddMessage(message);
    }

    private void CreateNewTasks()
    {
        data.timeWhenTasksWereCreated = Player.DateTimeUtcNow();
        // The existing list is cleared and reused if there is one.
        if (tasksToSelectFrom != null)
            tasksToSelectFrom.Clear();
        else
            data.tasksToSelectFrom = new List<Task>();

        int numberOfMostExpensiveCars = 2;
        // Every task in the offer uses one of the two cars returned here, so the list must hold at
        // least one car.
        List<CarInformation> mostExpensiveCars = Singleton<Production>.Instance.GetMostExpensiveCars(numberOfMostExpensiveCars);

        for (int i = 0; i < numberOfTasksToSelectFrom; i++)
        {
            CreateTask(mostExpensiveCars, i);
        }

        Singleton<Player>.Instance.SaveTasks(data);
    }

    private void CreateTask(List<CarInformation> possibleCars, int taskIndex)
    {
        CarInformation randomCarFromMostExpensive = possibleCars[UnityEngine.Random.Range(0, possibleCars.Count)];
        int carId = randomCarFromMostExpensive.id;
        string carName = Singleton<Production>.Instance.GetHumanizedCarType(randomCarFromMostExpensive);
        // The integer Random.Range excludes its upper bound, so the +1 makes the range inclusive.
        // Task 0 gets 5–10, task 1 gets 10–15 and task 2 gets 15–20, so later tasks are larger.
        int minMultip = 5 * (taskIndex + 1);
        int maxMultip = minMultip + 5;
        int multiplier = UnityEngine.Random.Range(minMultip, maxMultip + 1);

        // Calculates time

        float timeForBuildingInSeconds = randomCarFromMostExpensive.GetCarConstructionTime() * multiplier * 1.5f;

        // With a 60-second build time and a multiplier of 8, the task allows 60 × 8 × 1.5 = 720
        // seconds, or 5.76 seconds in the shorter test mode.
        if (Singleton<Testing>.Instance != null)
        {
            if (Singleton<Testing>.Instance.shorterTime)
            {
                timeForBuildingInSeconds /= 125;
            }
        }

        // Calculates money reward

        float carPrice = randomCarFromMostExpensive.GetPriceOfMaterials();
        int moneyReward = Convert.ToInt32(carPrice * UnityEngine.Random.Range(0.2f, 0.75f) * multiplier);

        // Calculates fans reward
        int fansReward = Convert.ToInt32(carPrice * UnityEngine.Random.Range(0.1f, 0.3f) * multiplier);
        // Integer division scales fans down. With a price of 20000, a factor of 0.2 and a
        // multiplier of 10, the 40000 becomes 40 before the upgrade and bonus multipliers are
        // applied.
        fansReward /= 1000;
        fansReward = Convert.ToInt32(fansReward * Singleton<CompanyUpgrades>.Instance.GetUpgradeMultiplier(CompanyUpgradeType.MoreFans, false));
        fansReward = Convert.ToInt32(fansReward * Singleton<Bonuses>.Instance.GetMoreFansForTasks());
        // Ensures a zero fan reward becomes at least 1.
        if (fansReward == 0)
            fansReward += 1;
        // Option crystals reward
        int crystalReward = 0;
        // Gives about a 5% chance of a crystal reward. The integer range yields 5 to 9.
        if (UnityEngine.Random.Range(0f, 1f) <= 0.05f)
            crystalReward = UnityEngine.Random.Range(5, 10);

        tasksToSelectFrom.Add(new Task(carId, carName, multiplier, timeForBuildingInSeconds, moneyReward, fansReward, crystalReward));
    }
}
