/*
 * Four format versions with implicit values 0 to 3, so Format402 is the default.
 */
namespace VideoEditor.IO {
    public enum AvsFormat {
        Format402,
        Format403,
        Format404,
        Format410
    }
}
