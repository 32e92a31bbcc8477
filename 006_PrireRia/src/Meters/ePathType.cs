namespace PrireRia.Meters
{

    public enum ePathType
    {
        Axial = 0,
        Swirl = 1,
        HalfSquare = 2,
        Direct = 3,
        Custom = 4
    }
}
