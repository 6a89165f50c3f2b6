/*
 * Declares a parameterless delegate type that returns nothing, for queued work.
 */
namespace Common.Tools
{
    public delegate void TaskQueueDelegate();

}
