namespace Welvalin.Shared.Scripts.Enums
{
    public enum ModalPanelType
    {
        BuyFireBuffModal,
        BuySpellPanel,
        BuyTurnPanel,
        ChestPopup,
        CompletedAcievementPanel,
        EndLevel,
        ExitModal,
        FacebookConnect,
        InteractionObjects_RepaireModalPanel,
        MapEpisodesScene_NotEnoughBuildConsumableModalPanel,
        NewStartLevelPopup,
        NewWorldPanel,
        NoEnergy,
        NotEnoughResources,
        Pause,
        Settings,
        ShopPanel,
        StartLevelModal,
        TooDifficultPopup,
        UseSpell,
        Worlds
    }
}
