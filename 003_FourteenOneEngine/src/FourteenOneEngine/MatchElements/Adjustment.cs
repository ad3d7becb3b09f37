/*
 * Records a manual correction to both players' scores, with a free-text explanation and a flag for
 * whether it came from rack-by-rack input. As a match element it reports the stored change as its
 * score contribution, belongs to no single player and tags itself as an adjustment. Custom
 * serialization uses fixed key names shared by the serialization constructor and GetObjectData.
 */
using System;
using System.Runtime.Serialization;

namespace FourteenOneEngine.MatchElements {
  [Serializable]
  public class Adjustment : MatchElement, ISerializable {
    #region Members

    private ScoreChange _adjustmentScoreChange;
    private string _explanation;
    private bool _isRackByRackInput;

    public ScoreChange AdjustmentScoreChange {
      get { return _adjustmentScoreChange; }
    }

    public string Explanation {
      get { return _explanation; }
    }

    public bool IsRackByRackInput {
      get { return _isRackByRackInput; }
    }
    #endregion

    #region Ctors
    public Adjustment(int player1Change, int player2Change, string explanation, bool isRackByRackInput) {
      this._adjustmentScoreChange = new ScoreChange(player1Change, player2Change);
      this._explanation = explanation;
      this._isRackByRackInput = isRackByRackInput;
    }
    #endregion

    /// <summary>
    /// Serialization constructor; each key must match one written by GetObjectData, or GetValue
    /// throws.
    /// </summary>
    public Adjustment(SerializationInfo info, StreamingContext context) {
      this._adjustmentScoreChange = (ScoreChange)info.GetValue("AdjustmentScoreChange", typeof(ScoreChange));
      this._explanation = (String)info.GetValue("Explanation", typeof(String));
      this._isRackByRackInput = (bool)info.GetValue("IsRackByRackInput", typeof(bool));
    }

    // ISerializable method
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("AdjustmentScoreChange", this._adjustmentScoreChange);
      info.AddValue("Explanation", this._explanation);
      info.AddValue("IsRackByRackInput", this._isRackByRackInput);
    }

    public override ScoreChange GetScoreChange() {
      return _adjustmentScoreChange;
    }
    public override MetaPlayEventType GetMetaPlayEventType() {
      return MetaPlayEventType.ADJUSTMENT;
    }
    public override PlayerPositionTag? GetAssociatedPlayer() {
      return null;
    }
    public override string ToString() {
      // The format +#;-#;0 prints positives with a plus sign, negatives with a minus and zero as
      // 0, left-aligned in six characters: 3 gives "+3    " and -2 gives "-2    ".
      string adjustment = String.Format("Score adjustement: Player {0}: {1,-6:+#;-#;0} | Player {2} {3,-6:+#;-#;0}",
        PlayerPositionTag.ONE, this.AdjustmentScoreChange.ForPlayer1, PlayerPositionTag.TWO, this.AdjustmentScoreChange.ForPlayer2);
      string explanation = String.Format("  Explanation: '{0}'", this.Explanation);
      // The explanation line is appended only for a non-blank explanation; otherwise the null
      // argument formats as nothing.
      return string.Format("{0}{1}", adjustment, (!String.IsNullOrWhiteSpace(this.Explanation) ? Environment.NewLine + explanation : null));
    }
  }
}
