/// <summary>
/// Whether a task is not selected, selected, or being waited for.
/// </summary>
public enum TasksState
{
	NotSelected, Selected, WaitingForNewTask
}
