/*
 * Bit flags with no zero member; each static variant is its plain counterpart shifted left four
 * bits (Popup 2 → StaticPopup 32), and Link has none.
 */
namespace VideoEditor.UI.Service
{
    using System;

    [Flags]
    public enum ActiveObjectEntityTypes
    {
        Sidebar = 1,
        Popup = 2,
        Picture = 4,
        Link = 8,
        StaticSidebar = 16,
        StaticPopup = 32,
        StaticPicture = 64
    }
}
