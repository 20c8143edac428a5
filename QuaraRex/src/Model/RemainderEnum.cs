/*
 * Kinds of reminder: MOT is 0 and Service is 1 implicitly.
 */
namespace QuaraRex.Model
{
    public enum RemainderEnum
    {
        MOT,
        Service
    }
}
