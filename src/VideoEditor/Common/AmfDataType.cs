using System;

namespace VideoEditor.Common
{
    /// <summary>
    /// Values are the AMF0 type markers read from the stream, so they must not be renumbered.
    /// </summary>
    public enum AmfDataType
    {
        /// <summary>
        /// 64-bit floating point value (IEEE 754)
        /// </summary>
        /// <remarks>double</remarks>
        Number = 0x0,//0

        /// <summary>
        /// boolean
        /// </summary>
        /// <remarks>bool</remarks>
        Boolean = 0x1,//1

        /// <summary>
        /// UTF encoded string
        /// </summary>
        /// <remarks>string</remarks>
        String = 0x2,//2
       
       /// <summary>
        /// Marks the beginning of a name/value pair where the name is an anonymous object.
        /// </summary>
        /// <remarks>no type - part of object structure</remarks>
        Object = 0x3,

        /// <summary>
        /// null
        /// </summary>
        Null = 0x5,//5

        /// <summary>
        /// undefined
        /// </summary>
        Undefined = 0x6,//6

        /// <summary>
        /// unused reference index
        /// </summary>
        Reference = 0x7,//7

        /// <summary>
        /// associative array
        /// </summary>
        /// <remarks>IDictionary string, object</remarks>
        MixedArray = 0x8,//8

        /// <summary>
        /// Has no payload; it closes an Object, MixedArray or TypedObject, and Date and LongString
        /// follow it.
        /// </summary>
        EndOfObject = 0x9,//9

        /// <summary>
        /// strict array
        /// </summary>
        /// <remarks>IList</remarks>
        Array = 0xA,//10

        /// <summary>
        /// date represented as milliseconds since epoch
        /// </summary>
        /// <remarks>DateTime</remarks>       
        Date = 0xB,//11

        /// <summary>
        /// UTF-8 with length > 0xFFFF(ushort)
        /// </summary>
        /// <remarks>string - not handled yet</remarks>       
        LongString = 0xC,//12

        /// <summary>
        /// special flag for reading unsupported types (no handler exists for type)
        /// </summary>
        Unsupported = 0xD,//13

        /// <summary>
        /// recordset
        /// </summary>
        /// <remarks>not implemented</remarks>
        Recordset = 0xE,//14

        /// <summary>
        /// xml
        /// </summary>
        /// <remarks>Remoting.RemotingXmlDocument, XML</remarks>        
        Xml = 0xF,//15

        /// <summary>
        /// typed object
        /// </summary>
        TypedObject = 0x10,//16

        /// <summary>
        /// custom type
        /// </summary>
        Amf3Data = 0x11
    }
}
