/*
 * Static EventHandler fields that let controls signal each other without holding references to one
 * another. Subscribers add handlers with +=, and raisers call ?.Invoke, so a field with no
 * subscriber stays null and is skipped. The payload travels in the sender argument, for example a
 * node id boxed as an int or a Message object, and the raisers shown pass e as null. Because these
 * are public fields rather than events, any code can also replace or clear a field's whole handler
 * list.
 */
using System;

namespace CalveRix
{
    public static class EventHandlers
    {
        /// <summary>
        /// Sender is a Message carrying text and an errorLevel; onClearMessage is raised with both
        /// arguments null before each operation.
        /// </summary>
        public static EventHandler onShowMessage;
        public static EventHandler onClearMessage;
        public static EventHandler onSetAuthLevel;
        public static EventHandler onBtnOpenClick;
        public static EventHandler onBtnSaveAllClick;
        public static EventHandler onBtnTileVerticalClick;
        public static EventHandler onBtnTileHorizontalClick;
        public static EventHandler onBtnGridClick;
        public static EventHandler onBtnConnectClick;
        public static EventHandler onBtnScanClick;
        public static EventHandler onBtnRecClick;
        public static EventHandler onBtnStopClick;
        public static EventHandler onBtnPauseClick;
        public static EventHandler onBtnCsvClick;
        public static EventHandler onBtnScreenShot;
        public static EventHandler onBtnExportEDS;
        public static EventHandler onBtnPlayClick;
        public static EventHandler onBtnStopPlayClick;
        public static EventHandler onBtnOperationalClick;
        public static EventHandler onBtnPreOperationalClick;
        public static EventHandler onDescriptionClick;
        public static EventHandler onDescriptionDoubleClick;
        public static EventHandler onNodeCloseClick;
        public static EventHandler onSaveClick;
        public static EventHandler onCloneClick;
        public static EventHandler onExportClick;
        public static EventHandler onDownloadClick;
        public static EventHandler onUploadClick;
        public static EventHandler onWriteSectionClick;
        public static EventHandler onSaveToFileClick;
        public static EventHandler onWriteErrorClick;
        public static EventHandler onConvertClick;
        public static EventHandler onFlashClick;
        public static EventHandler onHardFlashClick;
        public static EventHandler onWritePdoClick;
        public static EventHandler onWriteBmsClick;
        public static EventHandler onTitleClick;
        public static EventHandler onModifiedCell;
        public static EventHandler onMenuSelected;
        /// <summary>
        /// Sender is the node id whose pdoErrDatalist was just set by a failed write; PdoUsrControl
        /// uses it to toggle that node's error icon.
        /// </summary>
        public static EventHandler onWriteErrors;
        public static EventHandler onFreeMappingChanged;
        public static EventHandler onParamPdoModified;
        public static EventHandler onGridUpdateModified;
        public static EventHandler onCompareClick;
        public static EventHandler onFreeMappingEnabled;
        public static EventHandler onPDOSaved;
        public static EventHandler onRestoredCell;
        public static EventHandler onResetRec;
        public static EventHandler onRecStarted;
        public static EventHandler onResetPlay;
        public static EventHandler onPlayStarted;
        public static EventHandler onDetailsRemoved;
        public static EventHandler onLiveDataValueChanged;
    }
}
