/*
 * Each test boots the game, waits for the home screen and then reads the home screen, card, reward
 * and card-back views by hierarchy path under screens taken from ScreenManager. Expected values
 * come from the game's own state and tuning data: the team's rating, name and record, match costs,
 * rank names and rank colours. Home and Text throw rather than fail an assert when a path is
 * missing, since Transform.Find returns null. Color32 turns the byte lists in the display tuning
 * into opaque colours for comparison.
 */
using System.Collections.Generic;
using System.Linq;
using dalnevex.soccer;
using SportsData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The home screen's pieces and the card and reward views, in the booted game.
    /// </summary>
    public class UpgradeViewsTests
    {
        private static GameStateProxy User
        {
            get { return Manager<GameStateManager>.Instance.GetGameStateProxy(TeamType.User); }
        }

        private static Transform Home(string path)
        {
            return ScreenManager.Instance.GetScreen<UIScreen_Main>().transform.Find(path);
        }

        private static string Text(Transform parent, string path)
        {
            return parent.Find(path).GetComponent<TextMeshProUGUI>().text;
        }

        [Fact]
        public void HomeShowsTheTeamAndTheLineupTutorialHighlightsTheEvolvableSlot()
        {
            using (GameBoot boot = new GameBoot())
            {
                UpgradeTests.WaitFor(Scenes.PlayMode);
                TeamData team = User.userTeam;
                // The expected rating is the team's rating over its lineup players, rounded to the
                // nearest integer.
                int rating = Mathf.RoundToInt(team.CalculateTeamRating(User.players[team.lineup.players]));
                // The label may not hold the rating at once, so the test polls the condition
                // instead of reading it once.
                Assert.True(GameBoot.StepUntil(() => Text(Home("TeamInfo"), "Rating/Value") == rating.ToString(), 5));
                Assert.Equal(team.name, Text(Home("TeamInfo"), "TeamName"));
                Assert.Equal(team.record.ToString(), Text(Home("TeamInfo"), "Record/Text"));
                // The shield shows the team's texture.
                Assert.Equal(1024, Home("TeamInfo/Logo").GetComponent<UnityEngine.UI.Image>().material.GetTexture("_MainTex").width);

                // No boost card: the boost tutorial leaves its highlight where it was.
                Home("BoostTutorial").gameObject.SetActive(true);
                // With no boost card the highlight is still a child of the tutorial object itself.
                Assert.Equal(Home("BoostTutorial"), Home("BoostTutorial/Highlight").parent);

                PlayerData receiver = User.players[team.lineup.players[2]];
                // A second card of the lineup receiver's template makes slot 2 evolvable; the
                // evolve tutorial then places its highlight under that slot's lineup entry,
                // stretched to its top-right corner (anchorMax one).
                boot.Game.DoTransformWithResult(TransformApi.__DebugCreateAndReturnPlayer, new TransformApi.CreatePlayerByTemplateIdParams { TemplateId = receiver.templateId });
                Home("EvolveTutorial").gameObject.SetActive(true);
                RectTransform highlight = Home("Lineup/" + receiver.teamSlot).Find("Highlight") as RectTransform;
                Assert.NotNull(highlight);
                Assert.Equal(Vector2.one, highlight.anchorMax);
            }
        }

        [Fact]
        public void OverChargeButtonShowsOnlyADifferentCostAndLeadsToTheMatch()
        {
            using (GameBoot boot = new GameBoot())
            {
                UpgradeTests.WaitFor(Scenes.PlayMode);
                PlayWithOverChargeButton button = Home("PlayWithOverCharge").GetComponent<PlayWithOverChargeButton>();
                button.SetupPlayButton(new MatchCostData());
                Assert.False(button.gameObject.activeSelf);

                // An empty cost hides the button; the daily cup's cost shows it with the event
                // battery and a requirement of 2.
                MatchCostData cup = boot.Game.tuning.tournament.TournamentDict["daily_cup"].Snapshot.MatchCost;
                button.SetupPlayButton(cup);
                Assert.True(button.gameObject.activeSelf);
                Assert.True(button.transform.Find("BatteryEvent").gameObject.activeSelf);
                Assert.False(button.transform.Find("BatteryGame").gameObject.activeSelf);
                Assert.Equal("2", Text(button.transform, "EnergyRequirement"));

                // A free match with an overcharge still shows the overcharge cost.
                button.SetupPlayButton(new MatchCostData { energyCost = 0, energyOverChargeCost = 2, energyType = EnergyType.EventEnergy });
                // Even with an energy cost of 0, the event battery and the overcharge cost of 2
                // stay shown.
                Assert.True(button.transform.Find("BatteryEvent").gameObject.activeSelf);
                Assert.True(button.transform.Find("EnergyRequirement").gameObject.activeSelf);
                Assert.Equal("2", Text(button.transform, "EnergyRequirement"));

                button.GetComponent<Button>().onClick.Invoke();
                // One click turns the Button component off, so it no longer responds to clicks.
                Assert.False(button.GetComponent<Button>().enabled);
            }
        }

        [Fact]
        public void CardAndRewardViewsShowTheirRankCountAndColours()
        {
            using (GameBoot boot = new GameBoot())
            {
                UpgradeTests.WaitFor(Scenes.PlayMode);
                ClientDisplayData display = boot.Game.tuning.clientdisplay;
                BoostData boost = boot.Game.tuning.boostdb.CreateBoostInstance(new ApiParams { consumeIds = false }, "boost_silver");
                // Boost data gets a BoostCardView whose rank label and bottom colour follow the
                // Silver entry of the boost colours.
                BaseCardViewProxy boostCard = CardManager.Instance.GetCard(boost, new CardTypes.CardInitParams(CardTypes.CardPrefabType.Large, CardTypes.CardSize.Small));
                Assert.IsType<BoostCardView>(boostCard);
                Assert.Equal(ItemRank.Silver.ToLocString(), Text(boostCard.transform, "Rank"));
                // The tuning colour is opaque, so the image colour is cast to Color32 to compare
                // byte values.
                Assert.Equal(Color32(display.CardsDict[InventoryItemType.Boost].Colors[ItemRank.Silver].BoostBottom), (Color32)boostCard.transform.Find("Bottom").GetComponent<Image>().color);

                MysteryCardRewardView mystery = Object.Instantiate(MysteryCardRewardPrefab.Build());
                mystery.Set(ItemRank.Gold);
                Assert.Equal(ItemRank.Gold.ToLocString(), Text(mystery.transform, "Rank"));
                Assert.Equal(Color32(display.CardsDict[InventoryItemType.Card].Colors[ItemRank.Gold].RankColor), (Color32)mystery.transform.Find("Rank").GetComponent<TextMeshProUGUI>().color);
                mystery.Reset();
                Assert.False(mystery.transform.Find("Rank").gameObject.activeSelf);

                DuplicateCountRewardView duplicates = Object.Instantiate(DuplicateCountRewardPrefab.Build());
                duplicates.Set(3);
                Assert.Equal("x3", Text(duplicates.transform, "Count"));

                // A card back shows its rank's material; a rank beyond the list falls back to the first.
                CardBack back = ScreenManager.Instance.GetScreen<UIScreen_MultiPurchase>().transform.Find("CardPile/Card0/CardBack").GetComponent<CardBack>();
                back.setRank(ItemRank.Silver);
                // The card back's material is named after the rank.
                Assert.Equal(ItemRank.Silver.ToString(), back.GetComponent<Image>().material.name);
                back.setRank(ItemRank.Bronze);
                Material first = back.GetComponent<Image>().material;
                // Legend + 1 is past every rank, and gets the same material as Bronze, the first.
                back.setRank(ItemRank.Legend + 1);
                Assert.Same(first, back.GetComponent<Image>().material);
            }
        }

        [Fact]
        public void CollectedCardsCountEachNewPlayerOnce()
        {
            using (GameBoot boot = new GameBoot())
            {
                // Seven cards are collected at boot; of the three creations only one adds to the
                // count, so a repeated template counts once.
                Assert.Equal(7, CardCatalogHelper.GetNumOfCollectedCards());
                foreach (string template in new[] { "gold_qb_1", "gold_qb_1", "bronze_qb_1" })
                {
                    boot.Game.DoTransformWithResult(TransformApi.__DebugCreateAndReturnPlayer, new TransformApi.CreatePlayerByTemplateIdParams { TemplateId = template });
                }
                Assert.Equal(8, CardCatalogHelper.GetNumOfCollectedCards());
            }
        }

        private static Color32 Color32(List<byte> rgb)
        {
            // Reads the first three bytes as red, green and blue with full alpha; a list shorter
            // than three throws.
            return new Color32(rgb[0], rgb[1], rgb[2], 255);
        }
    }
}
