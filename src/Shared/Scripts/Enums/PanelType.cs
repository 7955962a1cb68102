namespace Welvalin.Shared.Scripts.Enums
{
    public enum PanelType
    {
        Base,
        Modal,
        PopUp
    }
}
