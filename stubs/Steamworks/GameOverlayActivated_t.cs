// Stand-in for Steamworks.NET's GameOverlayActivated_t: the data of the overlay opened/closed callback.
namespace Steamworks
{
    public struct GameOverlayActivated_t
    {
        /// <summary>
        /// Non-zero when the overlay opened, zero when it closed.
        /// </summary>
        public byte m_bActive;
    }
}
