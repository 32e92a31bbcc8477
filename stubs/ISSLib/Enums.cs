// Stand-in for ISSLib: the enumerations the program uses (data types, qualities, tag types, errors).
namespace ISSLib.Enums
{
    /// <summary>Data type of a tag; the names are those the program's callers use.</summary>
    public enum EDataType
    {
        Unknown = 0,
        Boolean,
        Char,
        String,
        eString,
        dtDouble,
        dtEnumeration,
        E_DOUBLE,
        E_FLOAT,
        F64BitsFloat,
        APP_STRING,
        APP_FLOAT,
        APP_TAG_DOUBLE,
        APP_BOOLEAN,
        APP_INT,
        ApplicationTestSetting
    }

    /// <summary>Quality of a tag value after a read or write.</summary>
    public enum EQuality
    {
        QUALITY_BAD = 0,
        QUALITY_GOOD,
        QUALITY_CHANGED,
        QUALITY_UNKNOWN
    }

    /// <summary>Kind of a tag.</summary>
    public enum ETagType
    {
        TagType_ISS_VARIABLE = 0,
        SCALE_TAG,
        eStatus
    }
}

namespace ISSLib.Communication.Enums
{
    /// <summary>Errors the communication layer reports through its Error events.</summary>
    public enum ECommError
    {
        No_Error = 0,
        Source_Error,
        Object_Error,
        MMS_Message_Error,
        MMS_Service_Error,
        MMS_Access_Attributes_Error,
        MMS_File_Obtain_Error,
        MMS_File_Read_Error,
        MMS_File_Directory_Error
    }
}

namespace ISSProtocol
{
    /// <summary>How a tag is laid out when it is turned into bytes.</summary>
    public enum ESerializeType
    {
        Full = 0,
        ValueOnly
    }
}
