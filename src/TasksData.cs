/*
 * Saved tasks state: tasks on offer, the selected task, cars built, and when tasks were made and
 * when new ones arrive.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TasksData
{
    public TasksState state;
    public List<Task> tasksToSelectFrom;
    public Task selectedTask;
    public int numberOfCarsBuilt;
    public DateTime timeWhenTasksWereCreated;
    public DateTime timeWhenNewTasksWillBeAvailable;
}
