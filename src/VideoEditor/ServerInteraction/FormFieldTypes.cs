/*
 * Holds two enums: FieldAreaType names five form field kinds, and MultiPartFormValueType marks a
 * multipart form value as Data or File.
 */
using System.IO;

namespace VideoEditor.ServerInteraction
{
    public enum FieldAreaType
    {
        Email,
        IntVal,
        File,
        TextArea,
        StringVal
    }

    public enum MultiPartFormValueType
    {
        Data,
        File
    };
}
