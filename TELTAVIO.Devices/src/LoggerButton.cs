/*
 * Names normal and long presses of On, BT and Off, numbered 0 to 5.
 */
namespace TELTAVIO.Devices
{
    public enum LoggerButton : int
    {
        On_NormalPressed,
        BT_NormalPressed,
        Off_NormalPressed,


        On_LongPressed,
        BT_LongPressed,
        Off_LongPressed,
    }
}
