// Stand-in for Rewired (input library): the input devices; none of them is ever pressed here.
namespace Rewired
{
    public abstract class Controller
    {
        protected Controller(int id)
        {
            this.id = id;
        }

        public int id { get; }
    }

    public sealed class Keyboard : Controller
    {
        internal Keyboard() : base(0)
        {
        }
    }

    public sealed class Mouse : Controller
    {
        internal Mouse() : base(0)
        {
        }
    }

    public sealed class Joystick : Controller
    {
        internal Joystick(int id) : base(id)
        {
        }
    }
}
