namespace PrireRia.Meters
{

    public enum ePathDirection
    {
        None = 0,
        Clockwise = 1,
        CounterClockwise = 2,
        // Other spellings of the directions above that the code uses.
        CW = Clockwise,
        CCW = CounterClockwise,
        CLOCKWISE = Clockwise,
        COUNTERCLOCKWISE = CounterClockwise
    }
}
