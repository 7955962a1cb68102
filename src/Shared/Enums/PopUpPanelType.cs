namespace Shared.Enums
{
    public enum PopUpPanelType
    {
        DummyPanel,
        Energy
    }
}
