/*
 * Computes a tournament score between 0 (loss) and 1 (win), with 0.5 as the default. A finished
 * game is scored from its final result. An unfinished game is scored by scenario name: one
 * scenario uses the victory check alone, while others turn a missing decisive result into a
 * partial score from net victory points. GetScoreForSide returns the Axis score for side 1 and its
 * complement for any other side.
 */
using UnityEngine;

public class TournamentScore
{

    private static float GetScoreForAxis()
    {
        // The score stays 0.5 when the final result is none of the three handled types, or when an
        // unfinished game's scenario is not one of those named below.
        float score = 0.5f;
        {
            if (GameManager.Instance.GameOver)
            {
                VictoryManager.VictoryType winner = GameManager.Instance.GameResult;
                if (winner == VictoryManager.VictoryType.Allied)
                {
                    score = 0.0f;
                }
                else if (winner == VictoryManager.VictoryType.Draw)
                {
                    score = 0.5f;
                }
                else if (winner == VictoryManager.VictoryType.Axis)
                {
                    score = 1.0f;
                }
            }
            else
            {
                string scenario = Scenario.Instance.ScenarioName;
                VictoryManager.VictoryType result = VictoryManager.Instance.CheckVictory(true);
                // In this scenario an unfinished game with no winner counts as an Axis loss.
                if (scenario == "Race to the Meuse")
                {
                    if (result == VictoryManager.VictoryType.None || result == VictoryManager.VictoryType.Allied)
                    {
                        score = 0.0f;
                    }
                    else if (result == VictoryManager.VictoryType.Draw)
                    {
                        score = 0.5f;
                    }
                    else if (result == VictoryManager.VictoryType.Axis)
                    {
                        score = 1.0f;
                    }
                }
                else if (scenario == "Battle of the Bulge" || scenario == "Luck of the Draw" || scenario == "Bitter End")
                {
                    if (result == VictoryManager.VictoryType.Allied)
                    {
                        score = 0.0f;
                    }
                    else if (result == VictoryManager.VictoryType.Axis)
                    {
                        score = 1.0f;
                    }
                    else
                    {
                        // Net VP is scaled between the Allied win threshold, which scores 0, and
                        // the Axis one, which scores 1.
                        int vp = VPManager.Instance.NetVP;
                        int winVP = Scenario.Instance.VPToWin(Team.Axis);
                        int drawVP = Scenario.Instance.VPToWin(Team.Allied);
                        if (vp <= drawVP)
                        {
                            score = 0.0f;
                        }
                        else if (vp >= winVP)
                        {
                            score = 1.0f;
                        }
                        else
                        {
                            // For example, drawVP 10, winVP 30 and vp 25 give 15/20 = 0.75. If the
                            // two thresholds are equal, the checks above catch every vp, so this
                            // division never runs with a zero divisor.
                            score = (vp - drawVP) / (float)(winVP - drawVP);
                        }
                    }
                }
                else if (scenario == "The Endgame")
                {
                    if (result == VictoryManager.VictoryType.Allied)
                    {
                        score = 0.0f;
                    }
                    else if (result == VictoryManager.VictoryType.Axis)
                    {
                        score = 1.0f;
                    }
                    else
                    {
                        int vp = VPManager.Instance.NetVP;
                        // Uses a fixed band of -10 to 10 net VP; for example, vp 4 gives (4+10)/20
                        // = 0.7.
                        if (vp <= -10)
                        {
                            score = 0.0f;
                        }
                        else if (vp >= 10)
                        {
                            score = 1.0f;
                        }
                        else
                        {
                            score = (vp + 10) / 20.0f;
                        }
                    }
                }
            }
        }
        return score;
    }

    /// <summary>
    /// Side 1 is Axis, so an Axis score of 0.75 gives any other side 0.25.
    /// </summary>
    public static float GetScoreForSide(int side)
    {
        float axisScore = TournamentScore.GetScoreForAxis();
        Debug.Log("------------------ Axis Score: " + axisScore);
        return side == 1 ? TournamentScore.GetScoreForAxis() : 1.0f - TournamentScore.GetScoreForAxis();
    }
}
