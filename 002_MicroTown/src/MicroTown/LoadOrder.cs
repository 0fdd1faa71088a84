/*
 * Integer ranks by name; prop, building, item and unit share one, first is lowest at minus one,
 * and world is highest at three.
 */
namespace MicroTown
{
    public static class LoadOrder
    {
        public const int first = -1;
        public const int prop = 1;
        public const int building = 1;
        public const int item = 1;
        public const int unit = 1;
        public const int taskManager = 2;
        public const int quickAnimator = 0;
        public const int world = 3;
    }
}
