namespace IdleMarket.Example
{
    /// <summary>
    /// The handlers that the scene wires to named buttons, one part per job (see the GameHost.*.cs
    /// files).
    /// </summary>
    public partial class GameHost
    {
        private void WireHandlers()
        {
            WireBuildButtons();
            WireEvolutionButtons();
            WireGachaButtons();
            WireQuestButtons();
            WireRewardButtons();
            WireShopButtons();
        }

        partial void WireBuildButtons();
        partial void WireEvolutionButtons();
        partial void WireGachaButtons();
        partial void WireQuestButtons();
        partial void WireRewardButtons();
        partial void WireShopButtons();
    }
}
