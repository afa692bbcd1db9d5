/*
 * Declares numeric types for active objects: link types, option flags, popup and sidebar settings,
 * size units, three reserved ushort constants, header block codes and a map comparison result.
 * Each enum states its storage width (short, ushort or byte), and most members carry explicit
 * values. A member's number is therefore fixed by its declaration rather than by its position in
 * the list.
 */
using System;

namespace VideoEditor.Common
{
	/// <summary>
	/// Backed by short. Empty is 0 and the rest count up implicitly, so Avs is 1 and Frame is 5.
	/// Inserting a member in the middle would renumber every member after it.
	/// </summary>
	public enum ActiveObjectLinkType: short
	{
		Empty = 0,
		Avs,
		Web,
		Scenario,
		Streaming,
		Frame
	}
	
    /// <summary>
    /// Each named option is a single bit from 0x0002 to 0x0800, so options combine with |. All sets
    /// all sixteen bits, including bits that no member names.
    /// </summary>
    [Flags]
    public enum ActiveObjectLinkOptions: ushort
    {
        None = 0x0000,
        Hidden = 0x0002,
        PauseOnClick = 0x0004,
        StopOnClick = 0x0008,
        PauseOnHover = 0x0010,
        PopupOnHover = 0x0020,
        PopupOnClick = 0x0040,
        SidebarOnHover = 0x0080,
        SidebarOnClick = 0x0100,
        LinkInPopup = 0x0200,
        LinkInSidebar = 0x0400,
        External = 0x0800,
        All = 0xFFFF
    }

    public enum ActiveObjectPopupType: byte
    {
        Default = 0,
        Dialog,
        Think,
        Transparent
    }

    public enum ActiveObjectSidebarLocation: byte
    {
        Right = 0,
        Left,
        Top,
        Bottom,
        Last
    }

    public enum VisualObjectSizeType: byte
    {
        Pixel = 0,
        Percent
    }

    /// <summary>
    /// The three highest ushort values, 0xFFFD to 0xFFFF, held as plain constants rather than enum
    /// members.
    /// </summary>
    public static class Modifier
    {
        public const ushort MOD_PASS = 0xFFFD;
        public const ushort MOD_CONTINUAL = 0xFFFE;
        public const ushort MOD_REPEAT = 0xFFFF;
    }

	/// <summary>
	/// The LEVEL comments group these ushort codes by nesting depth, in ranges 1-5, 1001 up, 5001
	/// up, 10001 up and 15001 up. Every member has an explicit value, and declaration order differs
	/// from numeric order. A new member therefore needs an unused number of its own: one added
	/// after AciveObject_IsEternal = 1040 without a value would get 1041, which clashes with
	/// AciveObject_POPUP_NoScrolling.
	/// </summary>
	public enum HeaderBlockType : ushort
	{
		//LEVEL0
		HeaderFile = 1,			//header - special type 
		AciveObject = 0x0002,
		Scenario = 0x0003,
		Video = 0x0004,
		OtherData = 0x0005,
		//LEVEL1
		AciveObject_ID = 1001,
		AciveObject_NAME = 1002,
		AciveObject_DESCRIPTION = 1003,
		AciveObject_LINK_TYPE = 1004,
		AciveObject_LINK_VALUE = 1005,
		AciveObject_LINK_OPTIONS = 1006,
        AciveObject_POPUP = 1007,
        AciveObject_SIDEBAR = 1008,
		AciveObject_HIDDEN_OBJECT = 1043,
		AciveObject_HIDE_TOOLTIP = 1049,
        AciveObject_Pause = 1009,
        //LEVEL2
        AciveObject_POPUP_ShowType = 1010,
        AciveObject_POPUP_Type = 1011,
        AciveObject_POPUP_LeftTop_X = 1012,
        AciveObject_POPUP_LeftTop_Y = 1013,
        AciveObject_POPUP_Width = 1014,
        AciveObject_POPUP_Height = 1015,
        AciveObject_POPUP_Anchor_X = 1016,
        AciveObject_POPUP_Anchor_Y = 1017,
		AciveObject_POPUP_PopupTransparency = 1047,
        //LEVEL2
        AciveObject_SIDEBAR_ShowType = 1018,
        AciveObject_SIDEBAR_SidebarLocation = 1019,
        AciveObject_SIDEBAR_SidebarSize = 1020,
        AciveObject_SIDEBAR_SidebarSizeType = 1021,
		AciveObject_SIDEBAR_NoScrolling = 1042,
		AciveObject_SIDEBAR_DisplayTime = 1045,
        //LEVEL1
        AciveObject_PICTURE = 1022,
        //LEVEL2
        AciveObject_PICTURE_ShowType = 1023,
        AciveObject_PICTURE_Width = 1024,
        AciveObject_PICTURE_Height = 1025,
        AciveObject_PICTURE_Position_X = 1026,
        AciveObject_PICTURE_Position_Y = 1027,
		AciveObject_PICTURE_DisplayTime = 1046,
		AciveObject_PICTURE_CloseButton = 1048,
		//LEVEL1
		AciveObject_MousePicture = 1028,
		AciveObject_LinkInPopup = 1029,
		AciveObject_LinkInSidebar = 1030,
		//LEVEL2
		AciveObject_SIDEBAR_SidebarTransparency = 1031,
		AciveObject_SIDEBAR_CloseButtom = 1032,
		AciveObject_SIDEBAR_Splitter = 1033,
		AciveObject_POPUP_CloseButton = 1034,
		//LEVEL2
		AciveObject_MousePicture_HotShotX = 1035,
		AciveObject_MousePicture_HotShotY = 1036,
		//LEVEL2
		AciveObject_POPUP_SizeType = 1037,
		AciveObject_POPUP_Color = 1038,
        AciveObject_POPUP_NoScrolling = 1041,
		AciveObject_POPUP_DisplayTime = 1044,
		AciveObject_SIDEBAR_Color = 1039,
        AciveObject_IsEternal = 1040,
        
		//LEVEL1
		Scenario_ID = 5001,
		Scenario_NAME = 5002,
		Scenario_DESCRIPTION = 5003,
		Scenario_STARTVIDEOFILE_ID = 5004,
		Scenario_STARTFRAME = 5005,
		Scenario_COMMANDS = 5006,		//command container
		//LEVEL2
		ScenarioCommand_TYPE = 10001,
		ScenarioCommand_FROM_VIDEOFILE_ID = 10002,
		ScenarioCommand_FROM_FRAME = 10003,
		ScenarioCommand_TO_VIDEOFILE_ID = 10004,
		ScenarioCommand_TO_FRAME = 10005,
		ScenarioCommand_TO_SPEED = 10006,
		ScenarioCommand_TO_DELEY = 10007,
		ScenarioCommand_TO_SCENARIO_ID = 10008,

		//LEVEL1
		Video_ID = 15001,
		Video_URL = 15002,
		Video_DURATION_FRAMES = 15003,
		Video_DURATION_TIME = 15004,
		Video_FRAME_RATE = 15005,
		Video_WIDTH_PIX = 15006,
		Video_HEIGHT_PIX = 15007,
		Video_GRID_WIDTH = 15008,
		Video_GRID_HEIGHT = 15009,
		Video_GRID_SIZE_CALL = 15010,
		Video_FRAME_RLE_CODE = 15011,
	}

	/// <summary>
	/// Different is -1 and Equal is 0. ShiftXY is 3, which equals ShiftX (1) combined bitwise with
	/// ShiftY (2), although the enum has no [Flags].
	/// </summary>
	public enum ObjectMapCompareStatus
	{
		Different = -1,
		Equal = 0,
		ShiftX = 1,
		ShiftY = 2,
		ShiftXY = 3,
		
	}
}
