/*
 * Task states from Init to Error; Init is 0, the default value.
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
