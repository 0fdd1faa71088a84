// Stand-in for Rewired (input library): the enums MicroTown's calls use.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2
    }

    public enum ControllerElementType
    {
        Axis = 0,
        Button = 1
    }

    public enum Pole
    {
        Positive = 0,
        Negative = 1
    }

    public enum AxisRange
    {
        Positive = 1,
        Negative = 2
    }

    [System.Flags]
    public enum ModifierKeyFlags
    {
        /// <summary>
        /// Only None here; Rewired also defines modifier key flags.
        /// </summary>
        None = 0
    }

    public enum ModifierKey
    {
        None = 0
    }
}
