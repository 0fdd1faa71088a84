// Stand-in for Rewired (input library): a player, its devices and its bindings; with no device pressed every button is up and every axis 0.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Rewired
{
    public class Player
    {
        internal Player(Keyboard keyboard, Mouse mouse)
        {
            this.controllers = new ControllerHelper(keyboard, mouse);
        }

        public ControllerHelper controllers { get; }

        public bool GetButton(int actionId) => false;

        public bool GetButtonDown(int actionId) => false;

        public bool GetButtonUp(int actionId) => false;

        public bool GetButtonShortPressDown(int actionId) => false;

        public float GetAxis(int actionId) => 0f;

        public float GetAxisRaw(int actionId) => 0f;

        public float GetAxisRawPrev(int actionId) => 0f;

        /// <summary>
        /// The devices assigned to the player: the keyboard and the mouse; no joystick is attached.
        /// </summary>
        public class ControllerHelper
        {
            private readonly List<Joystick> _joysticks = new List<Joystick>();

            internal ControllerHelper(Keyboard keyboard, Mouse mouse)
            {
                this.Keyboard = keyboard;
                this.Mouse = mouse;
                this.maps = new MapHelper(this);
                this.maps.LoadDefaultMaps(ControllerType.Keyboard);
                this.maps.LoadDefaultMaps(ControllerType.Mouse);
                this.maps.LoadDefaultMaps(ControllerType.Joystick);
            }

            public Keyboard Keyboard { get; }

            public Mouse Mouse { get; }

            public IList<Joystick> Joysticks => this._joysticks.AsReadOnly();

            public bool hasKeyboard => this.Keyboard != null;

            public bool hasMouse => this.Mouse != null;

            public int joystickCount => this._joysticks.Count;

            public MapHelper maps { get; }

            internal IEnumerable<Controller> OfType(ControllerType type)
            {
                switch (type)
                {
                    case ControllerType.Keyboard: return this.hasKeyboard ? new Controller[] { this.Keyboard } : new Controller[0];
                    case ControllerType.Mouse:    return this.hasMouse ? new Controller[] { this.Mouse } : new Controller[0];
                    default:                      return this._joysticks;
                }
            }

            /// <summary>
            /// The player's controller maps, held per device.
            /// </summary>
            public class MapHelper
            {
                private readonly ControllerHelper _owner;
                private readonly List<ControllerMap> _maps = new List<ControllerMap>();

                internal MapHelper(ControllerHelper owner)
                {
                    this._owner = owner;
                }

                public T GetMap<T>(int controllerId, int categoryId, int layoutId) where T : ControllerMap
                {
                    return this._maps.OfType<T>().FirstOrDefault(m => m.controllerId == controllerId && m.categoryId == categoryId && m.layoutId == layoutId);
                }

                public IEnumerable<ControllerMap> GetMaps(ControllerType controllerType, int controllerId)
                {
                    return this._maps.Where(m => m.controllerType == controllerType && m.controllerId == controllerId).ToList();
                }

                /// <summary>
                /// Fills results (cleared first) with the button bindings of the action in the maps
                /// of every assigned device of the type; returns how many were found.
                /// </summary>
                public int GetButtonMapsWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps, List<ActionElementMap> results)
                {
                    results.Clear();
                    foreach (ControllerMap map in this._maps.Where(m => m.controllerType == controllerType))
                    {
                        results.AddRange(map.ButtonMaps.Where(e => e.actionId == actionId));
                    }

                    return results.Count;
                }

                /// <summary>
                /// Puts the default maps back on every assigned device of the type. With no input
                /// manager data the default is one empty map (category 0, layout 0); a map already
                /// held for it is emptied in place, so references to it stay valid.
                /// </summary>
                public void LoadDefaultMaps(ControllerType controllerType)
                {
                    foreach (Controller controller in this._owner.OfType(controllerType))
                    {
                        ControllerMap map = this._maps.FirstOrDefault(m => m.controllerType == controllerType && m.controllerId == controller.id
                                                                           && m.categoryId == 0 && m.layoutId == 0);
                        this._maps.RemoveAll(m => m.controllerType == controllerType && m.controllerId == controller.id && m != map);
                        if (map != null)
                        {
                            map.ClearElementMaps();
                        }
                        else
                        {
                            this._maps.Add(ControllerMap.Create(controllerType, controller.id, 0, 0));
                        }
                    }
                }

                /// <summary>
                /// Reads a map written by <see cref="ControllerMap.ToXmlString"/> onto the device. A
                /// map already held for its category and layout takes the read bindings in place.
                /// False if the XML is not such a map or is for another kind of device.
                /// </summary>
                public bool AddMapFromXml(ControllerType controllerType, int controllerId, string xml)
                {
                    XElement root;
                    int categoryId;
                    int layoutId;
                    try
                    {
                        root = XElement.Parse(xml);
                        if (root.Name != "ControllerMap" || (string)root.Attribute("controllerType") != controllerType.ToString())
                        {
                            return false;
                        }

                        categoryId = ControllerMap.ReadLayout(root, "categoryId");
                        layoutId = ControllerMap.ReadLayout(root, "layoutId");
                    }
                    catch (System.Exception)
                    {
                        return false;
                    }

                    ControllerMap map = this._maps.FirstOrDefault(m => m.controllerType == controllerType && m.controllerId == controllerId
                                                                       && m.categoryId == categoryId && m.layoutId == layoutId);
                    if (map == null)
                    {
                        map = ControllerMap.Create(controllerType, controllerId, categoryId, layoutId);
                        this._maps.Add(map);
                    }

                    map.ReadElementMaps(root);
                    return true;
                }
            }
        }
    }
}
