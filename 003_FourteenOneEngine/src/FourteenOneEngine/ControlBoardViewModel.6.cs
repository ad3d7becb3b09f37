using ca.veltania.wpf.Controls;

namespace FourteenOneEngine
{
    public partial class ControlBoardViewModel : ViewModelBase
    {
        /// <summary>
        /// Pass true to keep the redo stack. Otherwise the change counts as new, unsaved match data
        /// and redo history is dropped.
        /// </summary>
        private void ProcessAfterAction(bool preserveRedoStack = false)
        {
            RecalculateState();
            if (!preserveRedoStack)
            {
                WipeOutRedoStack();
                NextEventDescription = null;
                HasUnsavedMatchData = true;
            }
            TakeScreenshotForTypesIfTurnedOn(ScoreboardType.LiveScoring, ScoreboardType.RackByRackScoring,
                ScoreboardType.FullScreen, ScoreboardType.Stats);
        }
    }
}
