namespace Welvalin.UI.ContextPopup
{
    public enum ContextPopupElementType
    {
        InfoButton,
        BuyButton,
        SpeedUpButton,
        Message
    }
}
