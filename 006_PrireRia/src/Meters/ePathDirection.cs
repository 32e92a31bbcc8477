namespace PrireRia.Meters
{

    public enum ePathDirection
    {
        None = 0,
        Clockwise = 1,
        CounterClockwise = 2
    }
}
