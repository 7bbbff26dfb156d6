/*
 * Finishes a level once play ends. EndGame enables the component, disables the game field and, on
 * a win, speeds time to 1.5 and sets how many leftover steps may become bonuses. LateUpdate waits
 * until the logic is idle and nothing is invoked. On a win it fires the field's bonuses, then
 * converts leftover steps into random twist bonuses every third of a second, then shows the
 * result. On a loss it shivers the field and shows the result after half a second.
 */
using Fx;
using UnityEngine;

namespace Match3
{
    public class Match3EndGame : MonoBehaviour
    {
        int numCreateBonus = 0;
        float startTime;
        Match3Logic m3Logic;
        int steps;
        // Use this for initialization
        void Start()
        {
            // Stays disabled until EndGame enables it, so LateUpdate only runs after the game has
            // ended.
            enabled = false;
            m3Logic = GetComponent<Match3Logic>();
        }

        void EndGame()
        {
            // Repeated calls are ignored while already running.
            if (enabled) return;
            enabled = true;
            m3Logic.gf.enabled = false;
            if (Level.current.isCompleteAllReq)
            {
                startTime = Time.unscaledTime;
                Time.timeScale = 1.5f;
                steps = 4;
                if (Level.current.leftSteps > steps)
                {
                    // When more than 4 steps are left, the cap becomes half the steps rounded up,
                    // but never more than 4: 5 left gives 3, and 10 left gives 4.
                    steps = Mathf.Min((Level.current.leftSteps / 2 + Level.current.leftSteps % 2), steps);
                }
            }
        }

        void LateUpdate()
        {
            if (!m3Logic.haveActions && !IsInvoking())
            {
                if (Level.current.isCompleteAllReq)
                {
                    if (!m3Logic.ApplyAllBonus())
                    {
                        if (Level.current.leftSteps > 0)
                        {   numCreateBonus = Mathf.Min(Level.current.leftSteps, steps);

                            // Repeats every third of a second starting now; IsInvoking keeps
                            // LateUpdate from restarting this meanwhile.
                            InvokeRepeating("AddBonus", 0, 0.33333333333f);
                        }
                        else
                        {
                            Time.timeScale = 1;
                            float delay = 0;
                            if (Level.current.isBattle)
                            {
                                // Battle levels wait until 4 unscaled seconds have passed since
                                // the win; at 1.5 s elapsed the delay is 2.5.
                                delay = Mathf.Max(4 - (Time.unscaledTime - startTime), delay);
                            }
                            Invoke("ShowResult", delay);
                        }

                    }
                }
                else
                {
                    m3Logic.StartShiver();
                    Invoke("ShowResult", 0.5f);
                }
            }

        }

        void AddBonus()
        {
            m3Logic.AddBonusByDelay(m3Logic.GetRandomTwistBonus(), 0, UIStepsCounter.inst.transform.position);
            GameStatistic.SendVar(StatID.Steps, 1f);
            if (--numCreateBonus == 0)
            {
                CancelInvoke("AddBonus");
                // Wait has an empty body; invoking it keeps IsInvoking true for one second, which
                // pauses LateUpdate's checks.
                Invoke("Wait", 1);
            }
        }

        void Wait()
        {

        }

        /// <summary>
        /// Resets time scale, pauses the logic and disables this component before GameUI's end-game
        /// call runs after showOutStepDelay.
        /// </summary>
        void ShowResult()
        {
            Time.timeScale = 1;
            m3Logic.Pause(true);
            enabled = false;

            ProcessDelay.Cell(GameUI.current.OnEndGame, Params.inst.showOutStepDelay);
        }

    }
}
