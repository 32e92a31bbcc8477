namespace PrireRia.Meters
{
    public enum eMeterType
    {
        Meter_Type_61 = 61,
        Meter_Type_62, 
        Meter_Type_63,
        Meter_Type_64,
        Meter_Type_65,
        Meter_Type_66,
        Meter_Type_68 = 68,
        Meter_Type_69,
        Meter_Type_70,
        Meter_Type_71,
        Meter_Type_72,
        Meter_Type_73,
        Meter_Type_74
    }
}
