namespace Welvalin.Map.InteractionObjects.Enums
{
    public enum MarketPlaceExchangeStatus
    {
        None,
        Exchanging,
        Finished
    }
}
