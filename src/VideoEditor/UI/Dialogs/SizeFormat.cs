/*
 * Size units KB, MB and GB, then None last with value three.
 */
using System.Windows.Threading;

namespace VideoEditor.UI.Dialogs
{
    public enum SizeFormat 
    { 
        KB, 
        MB, 
        GB, 
        None
    }
}
