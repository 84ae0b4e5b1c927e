namespace Union.Menu
{
    /// <summary>
    /// A scene told by its game menu when the menu is enabled, disabled or leaves for another menu.
    /// </summary>
    public interface GameMenuListener
    {
        void OnGameMenuIsEnabled();

        void OnGameMenuIsDisabled();

        /// <summary>
        /// False keeps the menu from leaving.
        /// </summary>
        bool OnGameMenuWillBeTransitioningToOtherMenu();
    }
}
