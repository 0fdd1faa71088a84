/*
 * Drives the dock HUD panel's speed-up button, which toggles the world between regular and sped-up
 * game speed. The button art is refreshed on opening and after each click: Normal at regular
 * speed, Highlighted at any other speed.
 */
namespace MicroTown
{
    public class DockHudPanel : HudPanel
    {
        [OdinExtraAttributes.ValidateNotNull]
        [Sirenix.OdinInspector.ChildGameObjectsOnlyAttribute]
        public ButtonSpriteSwapper speedupButtonSpriteSwapper;

        public override void Initialized()
        {
        }

        public override void ManagedUpdate(float deltaTime)
        {
        }

        protected override void Opening()
        {
            RefreshDisplay();
        }

        protected override void Opened()
        {
        }

        protected override void Closing()
        {
        }

        protected override void Closed()
        {
        }

        public override void GameplayInitialize(World world)
        {
        }

        public override void GameplayOptionsChanged()
        {
        }

        public void RefreshDisplay()
        {
            if (WorldManager.Instance.Speed == GameSpeed.Regular)
            {
                speedupButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Normal);
            }
            else
            {
                speedupButtonSpriteSwapper.Switch(ButtonSpriteSwapper.Setup.Highlighted);
            }
        }

        [JetBrains.Annotations.UsedImplicitly]
        public void SpeedUpClicked()
        {
            SoundManager.Instance.PlaySoundEffect(SoundEffect.InterfaceClick);

            // Any speed other than Regular is set back to Regular, so each click flips between the
            // two.
            if (WorldManager.Instance.Speed == GameSpeed.Regular)
            {
                WorldManager.Instance.SetGameSpeed(GameSpeed.SpedUp);
            }
            else
            {
                WorldManager.Instance.SetGameSpeed(GameSpeed.Regular);
            }

            RefreshDisplay();
        }
    }
}
