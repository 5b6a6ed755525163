/*
 * Lifecycle states of a task, from Init and Running to Done, Cancelled or Error.
 */
namespace CielaSpike
{
	public enum TaskState
	{
		Init,
		Running,
		Done,
		Cancelled,
		Error
	}
}
