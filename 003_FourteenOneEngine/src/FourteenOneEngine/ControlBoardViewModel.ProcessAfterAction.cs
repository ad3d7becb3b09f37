using ca.veltania.wpf.Controls;

namespace FourteenOneEngine
{
    public partial class ControlBoardViewModel : ViewModelBase
    {
        /// <summary>
        /// Pass true to keep the redo stack. Otherwise the change counts as new, unsaved match data
        /// and redo history is dropped. Pass suppressScreenshotCapture to skip the board screenshots.
        /// </summary>
        private void ProcessAfterAction(bool preserveRedoStack = false, bool suppressScreenshotCapture = false)
        {
            RecalculateState();
            if (!preserveRedoStack)
            {
                WipeOutRedoStack();
                NextEventDescription = null;
                HasUnsavedMatchData = true;
            }
            if (!suppressScreenshotCapture)
                TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring, ScoreboardType.RackByRackScoring,
                    ScoreboardType.FullScreen, ScoreboardType.Stats);
        }
    }
}
