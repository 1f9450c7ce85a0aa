/*
 * These tests play whole matches and check how the result is scored and recorded, both locally and
 * on the test server. The scores are rebuilt from the per-moment won flags through the match flow
 * tuning's GetScore. Positive values go to the player and negative ones to the opponent. Other
 * tests fix the moment list, and sometimes turn off target picking, to force a level score into
 * overtime or to quit while ahead. Server checks poll the stored team state until the record field
 * appears.
 */
using System.Linq;
using dalnevex.soccer;
using Newtonsoft.Json.Linq;
using SportsData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Game
{
    public class MatchTests
    {
        [Fact]
        public void AMatchStartedWithPlayIsPlayedThroughTheMiniGamesAndItsRecordAndRewardsWritten()
        {
            using (MatchFixture f = new MatchFixture())
            {
                int energy = MatchFixture.Energy();
                int cards = MatchFixture.User.userTeam.GetTotalCardCount();
                Assert.True(f.Match.PlayMatch());
                Assert.True(f.Match.Ended);

                // Each moment scored as the match flow tuning says for its result.
                MatchResultData played = MatchFixture.User.GetDocument<MatchResultData>();
                MatchFlowData flow = MatchFixture.Game.tuning.matchflow;
                // Each score is signed. For example, scores {7, -3, 0} give the player 7 and the
                // opponent 3.
                int[] scores = played.MomentState.Select((won, i) => flow.GetScore(f.Match.MomentStates[i].Moment, won)).ToArray();
                int player, opponent;
                MatchFlowBehaviour.Instance.GetScores(out player, out opponent);
                Assert.Equal(scores.Where(s => s > 0).Sum(), player);
                Assert.Equal(-scores.Where(s => s < 0).Sum(), opponent);
                // Overtime after a level regulation, or with the user less than a touchdown behind.
                int behind = -scores.Take(flow.RegulationMomentCount).Sum();
                Assert.Equal(behind >= 0 && behind < 7 ? 8 : 7, played.MomentState.Count);

                // The expected result is derived from the final scores and must appear exactly
                // once in the team record.
                MatchResult result = player > opponent ? MatchResult.Win : player < opponent ? MatchResult.Loss : MatchResult.Draw;
                Assert.Equal(1, MatchFixture.User.userTeam.record[result]);
                Assert.Equal(energy - MatchFixture.Game.tuning.quickmatch.MatchInfo.energyCost, MatchFixture.Energy());
                Assert.True(MatchFixture.User.userTeam.GetTotalCardCount() > cards);
                // The match input is removed once the match has been written.
                Assert.Null(MatchFixture.User.GetDocument<MatchInputData>());

                // The server took the transaction: its copy of the team has the record and the cards.
                string team = MatchFixture.Game.GetLocalTeamId();
                string field = result == MatchResult.Win ? "Wins" : result == MatchResult.Loss ? "Losses" : "Draws";
                // Casting to int? turns a missing token into null instead of throwing, so polling
                // continues until the server's record holds the field.
                Assert.True(GameBoot.StepUntil(() => (int?)f.Boot.Server.GetTeamState(team).SelectToken("team.record." + field) == 1, 10));
                // The server's players object has as many entries as the local team's players.
                Assert.Equal(MatchFixture.User.players.All.Count, ((JObject)f.Boot.Server.GetTeamState(team)["players"]).Count);
            }
        }

        [Fact]
        public void ALevelScoreGoesToOvertime()
        {
            using (MatchFixture f = new MatchFixture())
            {
                // Offensive moments only, every one missed: 0 - 0 after regulation.
                f.Match.Moments = new[] { MatchFlowData.Moment.Pass, MatchFlowData.Moment.Catch, MatchFlowData.Moment.FieldGoal, MatchFlowData.Moment.JumpBall,
                    MatchFlowData.Moment.Catch, MatchFlowData.Moment.FieldGoal, MatchFlowData.Moment.JumpBall, MatchFlowData.Moment.Catch };
                f.Match.PickTargets = false;
                bool overtime = false;
                f.Start();
                // Assigned after Start, while overtime can still begin, so the callback records
                // that it began.
                MatchFlowBehaviour.Instance.OvertimeBegin = (p, o) => overtime = true;
                Assert.True(f.Match.PlayUntil(() => f.Match.Exited));

                Assert.True(overtime);
                // All eight moments, the seven regulation moments plus overtime, were lost.
                Assert.Equal(8, MatchFixture.User.GetDocument<MatchResultData>().MomentState.Count(won => !won));
                Assert.Equal(1, MatchFixture.User.userTeam.record[MatchResult.Draw]);
            }
        }

        [Fact]
        public void PauseResumesAndAQuitWhileAheadIsWrittenAsALossWithoutWinRewards()
        {
            using (MatchFixture f = new MatchFixture())
            {
                // Offensive moments only: the opponent can't score, the first one made puts the user ahead.
                f.Match.Moments = new[] { MatchFlowData.Moment.Pass, MatchFlowData.Moment.Catch, MatchFlowData.Moment.JumpBall, MatchFlowData.Moment.Catch,
                    MatchFlowData.Moment.JumpBall, MatchFlowData.Moment.Catch, MatchFlowData.Moment.Pass, MatchFlowData.Moment.Catch };
                int player = 0, opponent = 0;
                int players = MatchFixture.User.userTeam.inventory.players.Count;
                f.Start();
                // Steps until the user is ahead, reading both scores on every check.
                Assert.True(f.Match.PlayUntil(() => { MatchFlowBehaviour.Instance.GetScores(out player, out opponent); return player > opponent; }));
                Transform canvas = Interactivity.FootballInteractivityManager.Instance.GetInteractivityCanvas().transform;
                GameObject pauseButton = canvas.FindChildOnlyByName("PauseButton").gameObject;
                // The pause button is pressed only once it has become active.
                Assert.True(f.Match.PlayUntil(() => pauseButton.activeSelf));
                Press(canvas, "PauseButton");
                Assert.Equal(0f, Time.timeScale);
                Assert.True(canvas.FindChildOnlyByName("PauseOptions").gameObject.activeInHierarchy);
                Press(canvas, "ResumeButton");
                // Resume brings the time scale back to 1, and the wait allows a limit of 1.
                Assert.True(f.Match.PlayUntil(() => Time.timeScale == 1f, 1));

                Press(canvas, "PauseButton");
                Press(canvas, "QuitButton");
                Assert.True(canvas.FindChildOnlyByName("QuitOptions").gameObject.activeInHierarchy);
                // Confirming the quit ends the match, and the match then exits.
                Press(canvas, "YesButton");
                Assert.True(f.Match.PlayUntil(() => f.Match.Exited));

                MatchFlowBehaviour.Instance.GetScores(out player, out opponent);
                Assert.Equal(0, player);
                // After the quit, the scores are reset to 0 for the player and 21 for the
                // opponent, with the result written as a loss.
                Assert.Equal(21, opponent);
                Assert.Equal(MatchResult.Loss, MatchFlowBehaviour.Instance.GetMatchResult());
                // Written as the aborted match's loss: no moment scored, a loss's rewards (no player card).
                Assert.Empty(MatchFixture.User.GetDocument<MatchResultData>().MomentState);
                Assert.Equal(1, MatchFixture.User.userTeam.record[MatchResult.Loss]);
                Assert.Equal(1, MatchFixture.User.userTeam.record.GamesPlayed);
                // The inventory player count is unchanged, because a loss's rewards give no player
                // card.
                Assert.Equal(players, MatchFixture.User.userTeam.inventory.players.Count);
                string team = MatchFixture.Game.GetLocalTeamId();
                Assert.True(GameBoot.StepUntil(() => (int?)f.Boot.Server.GetTeamState(team).SelectToken("team.record.Losses") == 1, 10));
            }
        }

        static void Press(Transform canvas, string button)
        {
            // Invoking onClick runs the button's listeners directly, with no pointer input.
            canvas.FindChildOnlyByName(button).GetComponent<Button>().onClick.Invoke();
        }
    }
}
