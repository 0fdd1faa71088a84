namespace MicroTown
{
    /// <summary>
    /// Describes all sound effects that can be played in game.
    /// </summary>
    public enum SoundEffect : int
    {
        /// <summary>
        /// No sound effect, do not try to play.
        /// </summary>
        None = 0,

        /// <summary>
        /// Plays when a building is successfully placed.
        /// </summary>
        BuildingPlaced = 100,

        /// <summary>
        /// Plays when a road is successfully placed.
        /// </summary>
        RoadPlaced = 101,

        /// <summary>
        /// Played when an invalid placement is made, used by different tools.
        /// </summary>
        CannotPlace = 110,

        /// <summary>
        /// Plays when a mining tool is used, for example a pickaxe.
        /// </summary>
        Pick = 200,

        /// <summary>
        /// Plays when a saw tool is used, generally to cut down trees.
        /// </summary>
        Saw = 201,

        /// <summary>
        /// Plays when a destruction tool is used, generally to destroy objects (walls, etc.)
        /// </summary>
        Cling = 202,

        /// <summary>
        /// Plays when a hammer/mallet is used, generally to build.
        /// </summary>
        Hammer = 203,

        /// <summary>
        /// Plays when a farming tool is used, generally to cultivate.
        /// </summary>
        Scythe = 204,

        /// <summary>
        /// Plays when a heavy gardening tool is used, generally to cultivate hard ground.
        /// </summary>
        Shovel = 205,

        /// <summary>
        /// Plays when a hard axe tool is used, generally to cut slabs of wood or rock.
        /// </summary>
        Axe = 206,

        /// <summary>
        /// Plays when a battering weapon is used.
        /// </summary>
        Sword = 207,

        /// <summary>
        /// Plays when a seed is planted.
        /// </summary>
        Seeds = 208,

        /// <summary>
        /// Plays when a stabbing weapon is used.
        /// </summary>
        Stab = 209,

        /// <summary>
        /// Plays when any typical UI panel is clicked.
        /// </summary>
        InterfaceClick = 1000,

        /// <summary>
        /// Plays any other interface actions not covered by other types.
        /// </summary>
        InterfaceTap = 1001,

        /// <summary>
        /// Plays when the user does something wrong in the interface.
        /// </summary>
        InterfaceInvalid = 1002
    }
}
