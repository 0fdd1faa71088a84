// Stand-in for Rewired (input library): an action as the input manager's data defines it.
namespace Rewired
{
    public class InputAction
    {
        internal InputAction(int id, string descriptiveName, int categoryId)
        {
            this.id = id;
            this.descriptiveName = descriptiveName;
            this.categoryId = categoryId;
        }

        public int id { get; }

        public string descriptiveName { get; }

        public int categoryId { get; }
    }
}
