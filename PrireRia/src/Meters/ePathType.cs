namespace PrireRia.Meters
{

    public enum ePathType
    {
        Axial = 0,
        Swirl = 1,
        HalfSquare = 2,
        Direct = 3,
        Custom = 4,
        // Other spellings of the types above that the code uses.
        AXIAL = Axial,
        SWIRL = Swirl,
        DIRECT = Direct,
        HS = HalfSquare,
        HalfSquared = HalfSquare,
        // Further path types the code names; their numeric codes are not known (see README).
        Angle = 5,
        VelocityAxis = 6,
        DirectBelow = 7,
        LONGITUDAL = 8,
        TRIDIANGLE = 9,
        SpoolPiece = 10,
        ClampCheckSonic = 11
    }
}
